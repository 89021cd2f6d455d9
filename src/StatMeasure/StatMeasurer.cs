/*
 * Aggregates values per name over a sliding window of time slices, each Fraction ticks long and
 * counted from creation. UpdateData turns a call time into a slice index, finds or inserts that
 * slice's collector so the list stays in ascending order, adds the value, and trims the list to
 * numFraction entries. GetStatistic folds every slice within numFraction of the current slice into
 * a fresh collector and converts it to a StatResult. The data lock guards only finding or adding a
 * name's list, and each list's own lock guards its contents.
 */
using System;
using System.Collections.Generic;

using MetaTech.Library;

namespace PrilaNo.Diagnostics.StatMeasure
{
    public class StatMeasurer<T, C> where T : struct where C : ICalculator<T>, new()
    {
        public static C calc = new C();
        /// <summary>
        /// Origin of every slice index, read from the local clock, so call times passed to
        /// UpdateData should come from the same clock.
        /// </summary>
        public DateTime createTime;
        /// <summary>
        /// Per-name collectors kept in ascending RangeCallTime order, which both the trimming in
        /// UpdateData and the early break in GetStatistic rely on.
        /// </summary>
        public readonly Dictionary<string, List<StatCollector<T, C>>> data = new Dictionary<string, List<StatCollector<T, C>>>();
        public int numFraction;
        public TimeSpan period;

        /// <summary>
        /// A zero period: Fraction is one tick, so the window spans only the last two ticks.
        /// </summary>
        public StatMeasurer()
            : this(TimeSpan.Zero, 1)
        {
        }

        /// <summary>
        /// Splits the window into ten slices.
        /// </summary>
        public StatMeasurer(TimeSpan period)
            : this(period, 10)
        {
        }

        public StatMeasurer(TimeSpan period, int numFraction)
        {
            createTime = DateTime.Now;

            this.period = period;
            this.numFraction = numFraction;
        }

        /// <summary>
        /// Period is the configured window length, not the span the summed slices actually cover.
        /// </summary>
        private StatResult<T, C> Convertor(StatCollector<T, C> statCollector, string name)
        {
            return new StatResult<T, C>
            {
                Average = statCollector.Average,
                Count = statCollector.Count,
                Max = statCollector.Max,
                Min = statCollector.Min,
                Name = name,
                Period = period,
                Total = statCollector.Total
            };
        }

        /// <summary>
        /// Keys are copied under the lock and each name is computed afterwards, so names added
        /// meanwhile are skipped.
        /// </summary>
        public List<StatResult<T, C>> GetAllStatistic()
        {
            List<string> keys;
            List<StatResult<T, C>> allStatistic = new List<StatResult<T, C>>();
            lock (data)
            {
                keys = new List<string>(data.Keys);
            }
            foreach (string name in keys)
            {
                allStatistic.Add(GetStatistic(name));
            }
            return allStatistic;
        }

        private StatResult<T, C> GetStatistic(string name)
        {
            List<StatCollector<T, C>> statCollectors;
            lock (data)
            {
                if (!data.ContainsKey(name))
                {
                    // An unknown name gives a result built from an empty collector rather than
                    // null.
                    return Convertor(new StatCollector<T, C>(), name);
                }
                statCollectors = data[name];
            }
            lock (statCollectors)
            {
                StatCollector<T, C> statCollector = new StatCollector<T, C>();
                TimeSpan span = DateTime.Now - createTime;
                // With a 10 s period and ten slices, Fraction is 1 s, so 25.3 s after creation
                // gives slice 25 and oldestSlice 15.
                long slice = span.Ticks / Fraction;
                long oldestSlice = slice - numFraction;
                // Walks newest to oldest and stops at the first slice outside the window, relying
                // on UpdateData keeping the list in ascending slice order.
                for (int i = statCollectors.Count - 1; i >= 0; i--)
                {
                    StatCollector<T, C> other = statCollectors[i];
                    if (other.RangeCallTime < oldestSlice)
                    {
                        break;
                    }
                    statCollector.Increase(other);
                }
                return Convertor(statCollector, name);
            }
        }

        public void UpdateData(string name, T newValue, DateTime callTime)
        {
            List<StatCollector<T, C>> statCollectors;
            // Spans before createTime are negative, and integer division truncates toward zero, so
            // -0.5 s and +0.5 s both map to slice 0.
            TimeSpan span = callTime - createTime;
            long slice = span.Ticks / Fraction;
            lock (data)
            {
                if (!data.ContainsKey(name))
                {
                    statCollectors = new List<StatCollector<T, C>>();
                    data[name] = statCollectors;
                }
                else
                {
                    statCollectors = data[name];
                }
            }
            lock (statCollectors)
            {
                StatCollector<T, C> collector = null;
                int count = statCollectors.Count;
                // Steps back over newer slices, so a callTime earlier than the newest slice finds
                // its own collector or gets a new one in its place, keeping the ascending order.
                while (count > 0 && statCollectors[count - 1].RangeCallTime > slice)
                    count--;
                if (count > 0)
                {
                    StatCollector<T, C> last = statCollectors[count - 1];
                    if (last.RangeCallTime == slice)
                    {
                        collector = last;
                    }
                }
                if (collector == null)
                {
                    collector = new StatCollector<T, C>(slice);
                    statCollectors.Insert(count, collector);
                }
                collector.Increase(newValue);
                // Drops the lowest slices first, so with numFraction 10 an eleventh collector
                // removes index 0, even when that is the slice just inserted.
                int surplus = statCollectors.Count - numFraction;
                if (surplus > 0)
                {
                    statCollectors.RemoveRange(0, surplus);
                }
            }
        }

        public long Fraction
        {
            // At least one tick, so a period shorter than numFraction ticks does not divide by zero.
            get { return Math.Max(1, period.Ticks / numFraction); }
        }
    }
}
