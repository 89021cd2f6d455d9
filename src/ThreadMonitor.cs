using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

namespace PrilaNo.Diagnostics
{
    /// <summary>
    /// Keeps two static caches keyed by the native thread id from kernel32: registered managed
    /// threads, and the ProcessThread found for each calling thread.
    /// </summary>
    public class ThreadMonitor
    {
        //Возвращает идентификатор текущего потока
        [DllImport("kernel32.dll")]
        public static extern int GetCurrentThreadId();

        //Удаление неактуальных ссылок на потоки
        private static void CleanProcessThreads()
        {
            lock (processThreads)
            {
                // Loops over a copy of the keys because entries are removed inside the loop, and
                // removing while enumerating the dictionary itself would throw.
                foreach (int cThreadId in new List<int>(processThreads.Keys))
                {
                    //в коллекции всех работающих в данный момент потоков моего процесса нет нужного потока
                    if (!Process.GetCurrentProcess().Threads.Contains(processThreads[cThreadId]))
                    {
                        //удаляем его
                        processThreads.Remove(cThreadId);
                    }
                }
            }
        }

        //поиск ProcessThread по идентификатору потока
        private static ProcessThread FindProcessThread(int nativeThreadId)
        {
            // ProcessHlp.CurrentThreads refreshes the process snapshot on each call, so a thread
            // started since the last call is still found.
            foreach (ProcessThread pThread in ProcessHlp.CurrentThreads)
                if (pThread.Id == nativeThreadId)
                    return pThread;
            // Null when no thread in the snapshot has this id.
            return null;
        }

        /// <summary>
        ///Поиск потока PrilaNo.Diagnostics по идентификатору
        /// </summary>
        /// <param name="threadId">уникальный идентификатор потока</param>
        /// <returns>искомый поток</returns>
        public static Thread FindThreadById(int threadId)
        {
            lock (threads)
            {
                // Loops over a copy of the keys for the same reason as the removal above. Dead
                // threads are pruned on every lookup, so the id of a finished thread returns null
                // even though it was registered.
                foreach (int thId in new List<int>(threads.Keys))
                {
                    Thread thread = threads[thId];
                    if (thread.IsAlive == false)
                    {
                        threads.Remove(thId);
                    }
                }
                if (threads.ContainsKey(threadId))
                    return threads[threadId];
                else
                    return null;
            }
        }

        //получения ProcessThread для текущего потока без кэширования
        public static ProcessThread GetCurrentProcessThread()
        {
            return FindProcessThread(GetCurrentThreadId());
        }

        public static ProcessThread GetCurrentProcessThreadWithCash()
        {
            lock (processThreads)
            {
                // Uses the native id and not ManagedThreadId, because ProcessThread.Id holds the
                // operating system thread id.
                int currentThreadId = GetCurrentThreadId();
                //если объект процесса для данного потока закэширован, то просто возвращаем его
                if (processThreads.ContainsKey(currentThreadId))
                    return processThreads[currentThreadId];

                //создаем объект процесса для данного потока и добавляем в кэш
                ProcessThread pThread = FindProcessThread(currentThreadId);
                // A null result is stored as well, so later calls on this thread return the cached
                // null without searching again.
                processThreads[currentThreadId] = pThread;
                return processThreads[currentThreadId];
            }
        }

        /// <summary>
        /// Получение потока PrilaNo.Diagnostics по идентификатору потока
        /// </summary>
        /// <param name="threadId">уникальный идентификатор потока</param>
        /// <returns>искомый поток</returns>
        public static Thread GetThreadById(int threadId)
        {
            // Throwing variant of FindThreadById, for callers that require the thread to be
            // registered.
            Thread thread = FindThreadById(threadId);
            if (thread == null)
                throw new InvalidOperationException(String.Format("Cannot find thread with id = {0}", threadId));
            return thread;
        }


        //Регистрация "боевого" потока
        public static void RegisterCurrentThread()
        {
            //получаем указатель на System.Threading.Thread.CurrentThread;
            Thread CurrentManagedThread = Thread.CurrentThread;
            //получение идентификатора потока
            int nativeThreadId = GetCurrentThreadId();
            //добавление в коллекцию "боевых" потоков
            lock (threads)
                threads[nativeThreadId] = CurrentManagedThread;
        }

        //количество уникальных ProcessThread для всех трэдов
        public static int prThrCount { get { return processThreads.Count; } }

        //кэш для ProcessThread процесса текущего потока
        static Dictionary<int, ProcessThread> processThreads = new Dictionary<int, ProcessThread>();
        //кэш для PrilaNo.Diagnostics  потоков
        static Dictionary<int, Thread> threads = new Dictionary<int, Thread>();

    }

}
