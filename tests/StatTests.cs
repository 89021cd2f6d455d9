/*
 * Checks the windowed statistics. StatMeasurer keeps the count, average, min, max and total of the
 * calls of each name that fall inside its window. StatCollector merges two collectors, weighting
 * them by their counts. StatResult comes back unchanged after an XML round-trip. The StatMeasurer
 * tests move createTime twenty seconds back, so that call times can be placed against it, inside
 * or outside a ten-second window.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using PrilaNo.Diagnostics.StatMeasure;
using Xunit;

namespace PrilaNo.Diagnostics.Tests
{
    public class StatTests
    {
        /// <summary>
        /// Shorthand for building the millisecond durations fed to the measurers.
        /// </summary>
        static TimeSpan Ms(int ms)
        {
            return TimeSpan.FromMilliseconds(ms);
        }

        [Fact]
        public void StatMeasurerGivesEachNameItsStatisticsOverTheWindow()
        {
            StatMeasurer<TimeSpan, TimeSpanCalculator> sm = new StatMeasurer<TimeSpan, TimeSpanCalculator>(TimeSpan.FromSeconds(10));
            // With createTime 20 s back, now is about createTime+20, so the 10 s window holds only
            // calls after about createTime+10.
            sm.createTime = DateTime.Now.AddSeconds(-20);
            // At +2 this call is about 18 s old and lies outside the window, so its 1000 ms takes
            // no part in the figures for a.
            sm.UpdateData("a", Ms(1000), sm.createTime.AddSeconds(2));
            sm.UpdateData("a", Ms(10), sm.createTime.AddSeconds(12));
            sm.UpdateData("a", Ms(30), sm.createTime.AddSeconds(14));
            sm.UpdateData("a", Ms(20), sm.createTime.AddSeconds(14.5));
            sm.UpdateData("b", Ms(5), sm.createTime.AddSeconds(16));
            sm.UpdateData("c", Ms(9), sm.createTime.AddSeconds(13));
            sm.UpdateData("c", Ms(0), sm.createTime.AddSeconds(15));
            sm.UpdateData("c", Ms(7), sm.createTime.AddSeconds(15.5));

            StatResult<TimeSpan, TimeSpanCalculator> a = sm.GetAllStatistic().Find(r => r.Name == "a");
            // a keeps 10, 30 and 20 ms: count 3, total 60, average 60 / 3 = 20, min 10, max 30.
            Assert.Equal(3, a.Count);
            Assert.Equal(Ms(20), a.Average);
            Assert.Equal(Ms(10), a.Min);
            Assert.Equal(Ms(30), a.Max);
            Assert.Equal(Ms(60), a.Total);
            Assert.Equal(1, sm.GetAllStatistic().Find(r => r.Name == "b").Count);
            // A call of zero length still counts, and becomes c's minimum.
            Assert.Equal(TimeSpan.Zero, sm.GetAllStatistic().Find(r => r.Name == "c").Min);

            // The default constructor gives a zero window, which holds no call but does not fail.
            StatMeasurer<TimeSpan, TimeSpanCalculator> zero = new StatMeasurer<TimeSpan, TimeSpanCalculator>();
            zero.UpdateData("a", Ms(1), zero.createTime.AddSeconds(-1));
            Assert.Equal(0, Assert.Single(zero.GetAllStatistic()).Count);
        }

        [Fact]
        public void LateCallKeepsTheSlicesInOrder()
        {
            // The second argument cuts the 10 s window into ten slices of one second each.
            StatMeasurer<TimeSpan, TimeSpanCalculator> sm = new StatMeasurer<TimeSpan, TimeSpanCalculator>(TimeSpan.FromSeconds(10), 10);
            sm.createTime = DateTime.Now.AddSeconds(-20);
            sm.UpdateData("call", Ms(10), sm.createTime.AddSeconds(15));
            // This call comes after the one at +15 but is timed at +5, about 15 s before now and
            // outside the window, so only the +15 call is counted.
            sm.UpdateData("call", Ms(10), sm.createTime.AddSeconds(5));

            Assert.Equal(1, Assert.Single(sm.GetAllStatistic()).Count);
        }

        [Fact]
        public void IncreaseMergesWeightedByCounts()
        {
            StatCollector<TimeSpan, TimeSpanCalculator> first = new StatCollector<TimeSpan, TimeSpanCalculator>();
            first.Increase(Ms(5));
            first.Increase(Ms(15));
            StatCollector<TimeSpan, TimeSpanCalculator> second = new StatCollector<TimeSpan, TimeSpanCalculator>();
            second.Increase(Ms(40));

            // first holds 5 and 15 ms (count 2, total 20). Adding second's 40 ms gives a total of
            // 60 over a count of 3, so the average is 20, not the 25 that averaging the two
            // averages would give.
            first.Increase(second);

            Assert.Equal(3, first.Count);
            Assert.Equal(Ms(20), first.Average);
            Assert.Equal(Ms(5), first.Min);
            Assert.Equal(Ms(40), first.Max);
            Assert.Equal(Ms(60), first.Total);
        }

        [Fact]
        public void StatResultRoundTripsThroughXml()
        {
            StatResult<TimeSpan, TimeSpanCalculator> result = new StatResult<TimeSpan, TimeSpanCalculator>
            {
                Name = "call", Count = 4, Average = Ms(25), Min = Ms(1), Max = Ms(70),
                Period = TimeSpan.FromMinutes(5), Total = Ms(100)
            };
            // The same serializer writes and reads the text, and every field, the TimeSpan ones
            // included, must come back equal.
            XmlSerializer serializer = new XmlSerializer(typeof(StatResult<TimeSpan, TimeSpanCalculator>));
            StringWriter xml = new StringWriter();
            serializer.Serialize(xml, result);

            StatResult<TimeSpan, TimeSpanCalculator> read =
                (StatResult<TimeSpan, TimeSpanCalculator>)serializer.Deserialize(new StringReader(xml.ToString()));

            Assert.Equal(result.Name, read.Name);
            Assert.Equal(result.Count, read.Count);
            Assert.Equal(result.Average, read.Average);
            Assert.Equal(result.Min, read.Min);
            Assert.Equal(result.Max, read.Max);
            Assert.Equal(result.Period, read.Period);
            Assert.Equal(result.Total, read.Total);
        }
    }
}
