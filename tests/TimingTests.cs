using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using PrilaNo.Diagnostics.StatMeasure;
using Xunit;

#if NETFRAMEWORK
// Mono can hand a thread the library before its dll.config (the kernel32 dllmap) is read when two
// test classes load it at once; the classes then run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
#endif

namespace PrilaNo.Diagnostics.Tests
{
    public class TimingTests
    {
        static readonly TimeSpan Ms10 = TimeSpan.FromMilliseconds(10);

#if !NETFRAMEWORK
        [Fact]
        public void MeasurerRecordsTheCallInEveryWindow()
        {
            MultiPeriodTimeMeasurer m = new MultiPeriodTimeMeasurer(TimeSpan.FromSeconds(5), TimeSpan.FromMinutes(5));
            MultiPeriodTimeMeasurer.MethodMeasurer measurer;
            using (measurer = m.Measurer("work"))
            {
                Method running = Assert.Single(m.RuningMethods);
                Assert.Equal("work", running.name);
                Assert.Equal(ThreadMonitor.GetCurrentThreadId(), running.threadID);
                Stopwatch sw = Stopwatch.StartNew();
                while (sw.ElapsedMilliseconds < 100) { }
            }
            Assert.Empty(m.RuningMethods);
            measurer.Dispose();

            Statistic[] stats = m.GetAllStatistic();
            Assert.Equal(2, stats.Length);
            foreach (Statistic s in stats)
            {
                Assert.Equal("work", s.Time.Name);
                Assert.Equal(1, s.Time.Count);
                Assert.True(s.Time.Total >= TimeSpan.FromMilliseconds(100));
                Assert.True(s.ProcessorTime.Total > TimeSpan.Zero);
            }
        }

        [Fact]
        public void TimeMeasureWrapperPassesArgumentsAndCountsEveryCall()
        {
            object seenSender = null;
            EventArgs seenArgs = null;
            EventHandler wrapped = TimeMeasureHlp.MakeTimeMeasureWrapper("TimingTests.Wrapped",
                (s, e) => { seenSender = s; seenArgs = e; });
            object sender = new object();
            EventArgs args = new EventArgs();
            wrapped(sender, args);
            Assert.Same(sender, seenSender);
            Assert.Same(args, seenArgs);

            EventHandler failing = TimeMeasureHlp.MakeTimeMeasureWrapper("TimingTests.Failing",
                (s, e) => { throw new InvalidOperationException("handler failed"); });
            Assert.Throws<InvalidOperationException>(() => failing(null, EventArgs.Empty));

            Statistic[] stats = MultiPeriodTimeMeasurer.Default.GetAllStatistic();
            foreach (string name in new[] { "TimingTests.Wrapped", "TimingTests.Failing" })
                Assert.All(stats.Where(s => s.Time.Name == name), s => Assert.Equal(1, s.Time.Count));
            Assert.Equal(10, stats.Count(s => s.Time.Name.StartsWith("TimingTests.")));
            Assert.DoesNotContain(MultiPeriodTimeMeasurer.Default.RuningMethods, r => r.name == "TimingTests.Failing");
        }

        [Fact]
        public void CurrentProcessThreadIsTheCallingThread()
        {
            Assert.Equal(ThreadMonitor.GetCurrentThreadId(), ThreadMonitor.GetCurrentProcessThread().Id);
            ProcessThread cached = ThreadMonitor.GetCurrentProcessThreadWithCash();
            Assert.Equal(ThreadMonitor.GetCurrentThreadId(), cached.Id);
            Assert.Same(cached, ThreadMonitor.GetCurrentProcessThreadWithCash());
        }
#endif

        [Fact]
        public void LiteMeasurerReportsProcessorTimeEqualToElapsedTime()
        {
            MultiPeriodTimeMeasurer m = new MultiPeriodTimeMeasurer(TimeSpan.FromMinutes(1));
            using (m.LiteMeasurer("sleep"))
                Thread.Sleep(10);
            using (m.LiteMeasurer("sleep"))
                Thread.Sleep(50);

            Statistic s = Assert.Single(m.GetAllStatistic());
            Assert.Equal(2, s.Time.Count);
            Assert.True(s.Time.Max >= TimeSpan.FromMilliseconds(50));
            Assert.Equal(s.Time.Total, s.ProcessorTime.Total);
            Assert.Equal(s.Time.Max, s.ProcessorTime.Max);
        }

        [Fact]
        public void RemovePeriodsRemovesEveryWindowOfThatPeriod()
        {
            TimeSpan minute = TimeSpan.FromMinutes(1);
            MultiPeriodTimeMeasurer m = new MultiPeriodTimeMeasurer(TimeSpan.FromSeconds(5));
            m.AddPeriods(minute, minute);
            Assert.Equal(3, m.NumPeriods);
            Assert.Equal(new[] { TimeSpan.FromSeconds(5), minute, minute }, m.Measurers.Select(t => t.period));

            m.UpdateData("call", Ms10, Ms10, DateTime.Now);
            m.RemovePeriods(minute);

            Assert.Equal(1, m.NumPeriods);
            Assert.Equal(TimeSpan.FromSeconds(5), Assert.Single(m.GetAllStatistic()).Time.Period);

            // Calls finishing and statistics read while another thread adds and removes a window.
            Thread changer = new Thread(() =>
            {
                for (int i = 0; i < 20000; i++)
                {
                    m.AddPeriods(minute);
                    m.RemovePeriods(minute);
                }
            });
            changer.Start();
            while (changer.IsAlive)
            {
                m.UpdateData("call", Ms10, Ms10, DateTime.Now);
                m.GetAllStatistic();
            }
        }

        [Fact]
        public void NumFractionSetCutsOnlyThatWindowIntoItsSlices()
        {
            TimeSpan tenSeconds = TimeSpan.FromSeconds(10);
            MultiPeriodTimeMeasurer m = new MultiPeriodTimeMeasurer(tenSeconds, TimeSpan.FromSeconds(20));
            m.NumFractionSet(tenSeconds, 1);
            DateTime now = DateTime.Now;
            m.UpdateData("call", Ms10, Ms10, now.AddSeconds(1));
            m.UpdateData("call", Ms10, Ms10, now.AddSeconds(12));

            Statistic[] stats = m.GetAllStatistic();
            Statistic window = stats.Single(s => s.Time.Period == tenSeconds);
            Assert.Equal(1, window.Time.Count);
            Assert.Equal(1, window.ProcessorTime.Count);
            Assert.Equal(2, stats.Single(s => s.Time.Period != tenSeconds).Time.Count);
        }

        [Fact]
        public void OutputStatisticPrintsEachWindowAndMethod()
        {
            MultiPeriodTimeMeasurer m = new MultiPeriodTimeMeasurer(TimeSpan.FromSeconds(5), TimeSpan.FromMinutes(5));
            m.UpdateData("printed", Ms10, Ms10, DateTime.Now);
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                m.OutputStatistic();
            }
            finally
            {
                Console.SetOut(console);
            }
            string[] lines = output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(4, lines.Length);
            Assert.Contains("00:00:05", lines[0]);
            Assert.StartsWith("printed", lines[1]);
            Assert.Contains("00:05:00", lines[2]);
            Assert.StartsWith("printed", lines[3]);
        }

        [Fact]
        public void RegisteredThreadsAreFoundWhileAlive()
        {
            ThreadMonitor.RegisterCurrentThread();
            int id = ThreadMonitor.GetCurrentThreadId();
            Assert.Same(Thread.CurrentThread, ThreadMonitor.GetThreadById(id));
            Assert.Same(Thread.CurrentThread, ThreadMonitor.FindThreadById(id));

            int finishedId = 0;
            Thread thread = new Thread(() =>
            {
                ThreadMonitor.RegisterCurrentThread();
                finishedId = ThreadMonitor.GetCurrentThreadId();
            });
            thread.Start();
            thread.Join();
            Assert.Null(ThreadMonitor.FindThreadById(finishedId));
            Assert.Throws<InvalidOperationException>(() => ThreadMonitor.GetThreadById(finishedId));
        }
    }
}
