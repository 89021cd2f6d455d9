// Stand-in for the outside MetaTech.Library: only the members that PrilaNo.Diagnostics calls.
using System;
using System.Diagnostics;

namespace MetaTech.Library
{
    public static class TraceHlp2
    {
        /// <summary>
        /// Writes the exception's type, message and stack trace to every listener in Trace.Listeners.
        /// </summary>
        public static void WriteException(Exception exception)
        {
            Trace.WriteLine(string.Format("{0}: {1}{2}{3}", exception.GetType(), exception.Message,
                Environment.NewLine, exception.StackTrace));
        }

        /// <summary>
        /// Named trace argument: a value with its measuring unit.
        /// </summary>
        public class TraceArg
        {
            public readonly string MeasuringUnit;
            public readonly string Name;
            public readonly object Value;

            public TraceArg(string name, object value, string measuringUnit)
            {
                Name = name;
                Value = value;
                MeasuringUnit = measuringUnit;
            }
        }
    }
}
