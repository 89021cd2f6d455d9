using System;
using System.Collections.Generic;

namespace PrilaNo.Diagnostics.StatMeasure
{
    /// <summary>
    /// One window of MultiPeriodTimeMeasurer: the elapsed and the processor time of each call,
    /// each kept by its own StatMeasurer over the same period and slices.
    /// </summary>
    public class TimeMeasurer
    {
        public readonly TimeSpan period;
        private StatMeasurer<TimeSpan, TimeSpanCalculator> time;
        private StatMeasurer<TimeSpan, TimeSpanCalculator> processorTime;

        public TimeMeasurer(TimeSpan period)
        {
            this.period = period;
            time = new StatMeasurer<TimeSpan, TimeSpanCalculator>(period);
            processorTime = new StatMeasurer<TimeSpan, TimeSpanCalculator>(period);
        }

        /// <summary>
        /// Number of slices the window is cut into, the same for both times.
        /// </summary>
        public int numFraction
        {
            get { return time.numFraction; }
            set { time.numFraction = processorTime.numFraction = value; }
        }

        public Statistic[] GetAllStatistic()
        {
            // UpdateData reaches processorTime first, so each name in time is found there too.
            List<StatResult<TimeSpan, TimeSpanCalculator>> processorTimes = processorTime.GetAllStatistic();
            return time.GetAllStatistic().ConvertAll(t =>
                new Statistic(t, processorTimes.Find(p => p.Name == t.Name))).ToArray();
        }

        public void OutputStatistic()
        {
            foreach (Statistic s in GetAllStatistic())
                Console.WriteLine("{0}: count {1}, average {2}, min {3}, max {4}, total {5}; processor time average {6}, total {7}",
                    s.Time.Name, s.Time.Count, s.Time.Average, s.Time.Min, s.Time.Max, s.Time.Total,
                    s.ProcessorTime.Average, s.ProcessorTime.Total);
        }

        public void UpdateData(string name, TimeSpan interval, TimeSpan procInterval, DateTime callTime)
        {
            processorTime.UpdateData(name, procInterval, callTime);
            time.UpdateData(name, interval, callTime);
        }
    }
}
