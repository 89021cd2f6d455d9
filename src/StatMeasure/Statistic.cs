using System;

namespace PrilaNo.Diagnostics.StatMeasure
{
    /// <summary>
    /// Statistics of one name over one window: of the elapsed time and of the processor time.
    /// </summary>
    public class Statistic
    {
        public readonly StatResult<TimeSpan, TimeSpanCalculator> Time;
        public readonly StatResult<TimeSpan, TimeSpanCalculator> ProcessorTime;

        public Statistic(StatResult<TimeSpan, TimeSpanCalculator> time, StatResult<TimeSpan, TimeSpanCalculator> processorTime)
        {
            Time = time;
            ProcessorTime = processorTime;
        }
    }
}
