/*
 * Wraps an event handler so each call is timed under the given name in
 * MultiPeriodTimeMeasurer.Default; disposal records the timing even if the handler throws.
 */
using System;
using MetaTech.Library;
using PrilaNo.Diagnostics;

namespace PrilaNo.Diagnostics
{
    public static class TimeMeasureHlp
    {
        public static EventHandler MakeTimeMeasureWrapper(string name, EventHandler handler)
        {
            
            return delegate( object sender, EventArgs e  )
            {
                using (MultiPeriodTimeMeasurer.Default.Measurer(name))
                {
                    handler(sender, e);
                }
            };
            
        }
    }
}
