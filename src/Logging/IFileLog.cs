/*
 * Contract for a file-backed log: main file name, length limit, scan period and flush.
 */
using System;

namespace PrilaNo.Diagnostics.Logging
{
    public interface IFileLog
    {
        void AppendAllLogs();
        string MainLogFileName { get; }
        int MaxLogLength { get; set; }
        TimeSpan ScanPeriod { get; set; }
    }
}
