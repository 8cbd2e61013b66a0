using System.Data;

namespace ReflectionStudio.Core.Database
{
    /// <summary>
    /// The screens' shared data context, created as a XAML resource.
    /// </summary>
    public class INTEXDataSet : DataSet
    {
    }
}
