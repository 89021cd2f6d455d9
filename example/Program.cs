using System;
using System.Diagnostics;

namespace PrilaNo.Diagnostics.Example
{
    /// <summary>
    /// Runs the program given on the command line (by default uname -a) a few times, timing each
    /// run, then prints the statistics and the path of the log file.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            Logger.EnableLogging();
            Trace.WriteLine("Example started");
            string command = args.Length > 0 ? args[0] : "uname";
            string arguments = args.Length > 0 ? string.Join(" ", args, 1, args.Length - 1) : "-a";
            for (int i = 0; i < 3; i++)
            {
                // LiteMeasurer, since Mono's Process.Threads holds no ProcessThread for Measurer.
                using (MultiPeriodTimeMeasurer.Default.LiteMeasurer(command))
                {
                    try
                    {
                        string stdout, stderr;
                        ProcessHlp.Exec(command, arguments, null, out stdout, out stderr);
                        Console.Write(stdout);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
            }
            MultiPeriodTimeMeasurer.Default.OutputStatistic();
            Console.WriteLine("Log file: {0}", Logger.Current.FileName);
        }
    }
}
