using System;
using System.IO;

namespace PrilaNo.Diagnostics.Logging
{
    /// <summary>
    /// Settings of one log: the file that its messages go to.
    /// </summary>
    public class Log
    {
        /// <summary>
        /// By default a file named after the running program, in its base directory.
        /// </summary>
        public string FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
            Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName) + ".log");

        /// <summary>
        /// Appends the message to the file as one line with date and time.
        /// </summary>
        public void Write(string message)
        {
            lock (this)
                File.AppendAllText(FileName, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1}{2}", DateTime.Now, message, Environment.NewLine));
        }
    }
}
