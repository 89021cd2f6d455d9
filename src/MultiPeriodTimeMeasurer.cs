using System;
using System.Collections.Generic;
using PrilaNo.Diagnostics.StatMeasure;

namespace PrilaNo.Diagnostics
{
    /// <summary>
    /// замеряет статистику выполнения функций (процедур) по запросу, разбивая на интервалы
    /// равные стандартным временным периодам (5 сек, 5 мин, 1 час, 1 день, 1 год)
    /// </summary>
    public class MultiPeriodTimeMeasurer
    {
        public static MultiPeriodTimeMeasurer Default;

        /// <summary>
        /// Default observes five windows: 5 seconds, 5 minutes, 1 hour, 1 day and 365 days.
        /// </summary>
        static MultiPeriodTimeMeasurer()
        {
            TimeSpan[] periods = new TimeSpan[] 
            {
                TimeSpan.FromSeconds(5), TimeSpan.FromMinutes(5), TimeSpan.FromHours(1), TimeSpan.FromDays(1), TimeSpan.FromDays(365) 
            };
            Default = new MultiPeriodTimeMeasurer( periods );
        }

        /// <summary>
        /// Cached copy of measurers.Count. It is changed together with the list under the measurers
        /// lock; the loops read it outside the lock and check the index again under it.
        /// </summary>
        private int numPeriods;

        private List<TimeMeasurer> measurers = new List<TimeMeasurer>();
        private List<Method> runingMethods = new List<Method>();
        
        //конструктор принимает переменное количество TimeSpan,
        //каждый из которых указывает длительность временного интервала для наблюдения
        public MultiPeriodTimeMeasurer(params TimeSpan[] periods)
        {
            numPeriods = periods.Length;
            for (int i = 0; i < numPeriods; i++ )
                measurers.Add(new TimeMeasurer(periods [i]));
        }


        internal void AddMethod(Method method)
        {
            lock (runingMethods)
            {
                runingMethods.Add(method);
            }
        }

        /// <summary>
        /// Добавляет временные интервалы для наблюдения
        /// </summary>
        /// <param name="periods">список длительностей временных интервалов</param>
        public void AddPeriods(params TimeSpan[] periods)
        {
            lock (measurers)
            {
                for (int i = 0; i < periods.Length; i++)
                    measurers.Add(new TimeMeasurer(periods[i]));
                //для дальнейшей работы записываем количество периодов, измряемых данным MPTM
                numPeriods = measurers.Count;
            }
        }

        /// <summary>
        /// Возвращает статистику по всем наблюдаемым периодам
        /// </summary>
        public Statistic[] GetAllStatistic()
        {
            List<Statistic> stat = new List<Statistic>();
            // Each measurer is fetched under the lock, but its statistics are read outside it, so
            // a slow read does not hold up period changes.
            for (int i = 0; i < numPeriods; i++)
            {
                TimeMeasurer tm;
                lock (measurers)
                {
                    // RemovePeriods may have shrunk the list since numPeriods was read.
                    if (i >= measurers.Count)
                        break;
                    tm = measurers[i];
                }
                stat.AddRange(tm.GetAllStatistic());
            }
            return stat.ToArray();
        }

        public MethodMeasurer LiteMeasurer(string name)
        {
            // Lite mode skips the ProcessThread lookup and reports processor time equal to wall
            // time.
            return new MethodMeasurer(name, this, true);
        }
        /// <summary>
        /// Замер машинного времени выполнения (стартует таймер;
        /// когда объект уничтожается - таймер останавливается и данные заносятся в статистику)
        /// </summary>
        /// <param name="name">имя метода</param>
        /// <returns>возвращается объект, после уничтожения которого записывается статистика</returns>
        public MethodMeasurer Measurer(string name)
        {
            // Full mode records the thread's processor time at start, so the CPU time used by the
            // call can be reported.
            return new MethodMeasurer(name, this, false);
        }

        //устанавливает количество секций, на которые делится данный период
        //Если NumFraction не установлено, то берется количество, указанное в конструкторе
        public void NumFractionSet(TimeSpan period, int numFraction)
        {
            // Applies to every measurer whose period is exactly equal.
            lock (measurers)
            {
                for (int i = 0; i < measurers.Count; i++)
                    if (measurers[i].period == period)
                        measurers[i].numFraction = numFraction;
            }
        }

        //выводит статистику на экран (отладка)
        public void OutputStatistic()
        {
            lock (measurers)
            for (int i = 0; i < numPeriods; i++)
            {
                Console.WriteLine("Данные за последние {0}", measurers[i].period);
                measurers[i].OutputStatistic();
            }

        }

        private void Remove(TimeSpan period)
        {
            lock (measurers)
            {
                // Every measurer whose period matches is removed, walking backwards so that removing
                // one does not skip the next, and numPeriods is then reset from the list.
                for (int i = measurers.Count - 1; i >= 0; i--)
                    if (measurers[i].period == period)
                        measurers.RemoveAt(i);
                //для дальнейшей работы записываем количество периодов, измряемых данным MPTM
                numPeriods = measurers.Count;
            }
        }

        internal void RemoveMethod(Method method)
        {
            lock (runingMethods)
            {
                runingMethods.Remove(method);
            }
        }

        /// <summary>
        /// Remove TimeSpans from module
        /// </summary>
        /// <param name="periods">список Длительности временного дискретного интервала</param>
        public void RemovePeriods(params TimeSpan[] periods)
        {
            for (int i = 0; i < periods.Length; i++)
            {
                Remove(periods[i]);
            }
        }


        //notify about Method completion
        //all information used in this function is not thread safe
        //must be called from concrete thread
        public void UpdateData(string name, TimeSpan interval, TimeSpan procInterval, DateTime callTime)
        {
            // One completed call is passed to every period window, e.g. five measurers for
            // Default.
            for (int i = 0; i < numPeriods; i++)
            {
                TimeMeasurer tm;
                lock (measurers)
                {
                    // RemovePeriods may have shrunk the list since numPeriods was read.
                    if (i >= measurers.Count)
                        break;
                    tm = measurers[i];
                }
                tm.UpdateData(name, interval, procInterval, callTime);
            }
        }

        #region Nested type: MethodMeasurer
        /// <summary>
        /// Timer for a using block: it starts in the constructor, and Dispose records the call in
        /// all windows.
        /// </summary>
        public class MethodMeasurer : IDisposable
        {
            private bool isLite;
            private MultiPeriodTimeMeasurer mptm;
            private Method runingMethod;
            private SafeStopwatch sw = new SafeStopwatch();

            public MethodMeasurer(string name, MultiPeriodTimeMeasurer mptm, bool isLite)
            {
                this.mptm = mptm;
                this.isLite = isLite;

                if (!isLite)
                {
                    // Scans a freshly refreshed thread snapshot, which costs more than the lite
                    // path.
                    System.Diagnostics.ProcessThread pT = ThreadMonitor.GetCurrentProcessThread();
                    // processorTimeStart and thread are set only here, and Dispose reads them only
                    // in the non-lite branch.
                    runingMethod = new Method(name, pT.TotalProcessorTime, pT, MetaTech.Library.Native.GetCurrentThreadId());
                }
                else
                {
                    runingMethod = new Method(name, MetaTech.Library.Native.GetCurrentThreadId());
                }
                mptm.AddMethod(runingMethod);
                // The stopwatch starts last, so the thread lookup and the list insert are not
                // counted in the elapsed time.
                sw.Reset();
                sw.Start();
            }

            public void Dispose()
            {
                // mptm is cleared after the first Dispose, so later calls do nothing.
                if (mptm != null)
                {
                    sw.Stop();
                    if (!isLite)
                    {
                        // Processor time is read again from the ProcessThread captured at start.
                        // The difference is the CPU time of the call, e.g. 120 ms minus 100 ms
                        // gives 20 ms.
                        TimeSpan procTime = runingMethod.thread.TotalProcessorTime;
                        mptm.UpdateData(runingMethod.name, sw.Elapsed, procTime - runingMethod.processorTimeStart, runingMethod.timeStart);
                    }
                    else
                    {
                        mptm.UpdateData(runingMethod.name, sw.Elapsed, sw.Elapsed, runingMethod.timeStart);
                    }
                    // Removed from the running list only after the statistics are updated.
                    mptm.RemoveMethod(runingMethod);
                }
                mptm = null;
            }
        }

        #endregion

        //Возвращает список всех измеренных промежутков времени
        public TimeMeasurer[] Measurers
        {
            get
            {
                // Returns a copy taken at the time of the call.
                lock (measurers)
                    return measurers.ToArray();
            }
        }

        //Возвращает количество периодов, измряемых данным MPTM
        public int NumPeriods
        {
            get
            {
                return numPeriods;
            }
        }

        //Возвращает список в настоящий момент выполяемых методов
        public Method[] RuningMethods
        {
            get
            {
                // Returns a copy taken at the time of the call.
                lock (runingMethods)
                    return runingMethods.ToArray();
            }
        }
    }

}
