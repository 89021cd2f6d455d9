using System.Diagnostics;

namespace PrilaNo.Diagnostics.Logging
{
    /// <summary>
    /// Hands each trace message to its Log. Logger keeps the listener only in a field, so the
    /// constructor adds it to Trace.Listeners.
    /// </summary>
    public class EnhancedTraceListener : TraceListener
    {
        private Log log;

        public EnhancedTraceListener(Log log)
        {
            this.log = log;
            Trace.Listeners.Add(this);
        }

        public override void Write(string message)
        {
            log.Write(message);
        }

        public override void WriteLine(string message)
        {
            log.Write(message);
        }
    }
}
