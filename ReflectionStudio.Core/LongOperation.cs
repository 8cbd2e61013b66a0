using System;
using System.Windows;
using System.Windows.Input;

namespace ReflectionStudio.Core.Helpers
{
    /// <summary>
    /// Shows the element busy, with a wait cursor and the message as its tooltip, until disposed.
    /// </summary>
    public class LongOperation : IDisposable
    {
        FrameworkElement element;
        Cursor cursor;
        object toolTip;

        public LongOperation(FrameworkElement element, string message)
        {
            this.element = element;
            cursor = element.Cursor;
            toolTip = element.ToolTip;
            element.Cursor = Cursors.Wait;
            element.ToolTip = message;
        }

        public void Dispose()
        {
            element.Cursor = cursor;
            element.ToolTip = toolTip;
        }
    }
}
