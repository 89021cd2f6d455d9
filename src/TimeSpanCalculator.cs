using System;
using MetaTech.Library;

namespace PrilaNo.Diagnostics
{
    /// <summary>
    /// Arithmetic on TimeSpan for the statistics of measured times. Parse reads what
    /// TimeSpan.ToString writes, so StatResult's XML round-trips.
    /// </summary>
    public class TimeSpanCalculator : ICalculator<TimeSpan>
    {
        public TimeSpan Zero
        {
            get { return TimeSpan.Zero; }
        }

        public TimeSpan Add(TimeSpan a, TimeSpan b)
        {
            return a + b;
        }

        public TimeSpan DivByInt(TimeSpan a, int n)
        {
            return TimeSpan.FromTicks(a.Ticks / n);
        }

        public TimeSpan Max(TimeSpan a, TimeSpan b)
        {
            return a > b ? a : b;
        }

        public TimeSpan Min(TimeSpan a, TimeSpan b)
        {
            return a < b ? a : b;
        }

        public TimeSpan MultByInt(TimeSpan a, int n)
        {
            return TimeSpan.FromTicks(a.Ticks * n);
        }

        public TimeSpan Parse(string text)
        {
            return TimeSpan.Parse(text);
        }
    }
}
