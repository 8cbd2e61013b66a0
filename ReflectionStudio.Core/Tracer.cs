/*
 * Traces an error as the exception's message, with the given message on the line below.
 */
using System;
using System.Diagnostics;

namespace ReflectionStudio.Core.Events
{
    public static class Tracer
    {
        public static void Error(string message, Exception ex)
        {
            Trace.TraceError("{0}\n{1}", ex.Message, message);
        }
    }
}
