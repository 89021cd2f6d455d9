using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace PrilaNo.Diagnostics
{
    public class ProcessHlp
    {
        // a little cashing to speed up thread hlp
        static Process currentProcess = Process.GetCurrentProcess();
        /// <summary>
        /// Returns the one shared Process object after Refresh, so every caller gets the same
        /// instance, refreshed again on each access.
        /// </summary>
        public static Process CurrentProcess
        {
            get
            {
                // Locks on the cached instance so that Refresh and the read after it do not
                // interleave between callers.
                lock (currentProcess)
                {
                    currentProcess.Refresh();
                    return currentProcess;
                }
            }
        }

        public static ProcessThreadCollection CurrentThreads
        {
            get
            {
                lock (currentProcess)
                {
                    currentProcess.Refresh();
                    return currentProcess.Threads;
                }
            }
        }

        public static void Exec(string command)
        {
            // Passes empty arguments, no working directory and no log file.
            Exec( command, "" );
        }

        public static void Exec(string command, string args)
        {
            Exec( command, args, null );
        }

        public static void Exec(string command, string args, string workdir)
        {
            string stdout, stderr;
            // The captured output is discarded.
            Exec( command, args, workdir, out stdout, out stderr, null );
        }

        public static void Exec(string command, string args, string workdir, out string stdout, out string stderr)
        {
            Exec( command, args, workdir, out stdout, out stderr, null );
        }

        /// <summary>
        /// Blocks until the program closes its output and exits. A non-zero exit code throws with stdout,
        /// stderr and, if present, the log file text.
        /// </summary>
        public static void Exec(string command, string args, string workdir, out string stdout, out string stderr, string logFileName)
        {
            ProcessStartInfo startInfo = PrepareStartInfo( command, args, workdir );
            using ( Process process = Process.Start( startInfo ) )
            {
                //ожидание окончания процесса перед переходом на следующий оператор делать нельзя - иначе возникает блокировка!
                // http://msdn.microsoft.com/en-us/library/system.diagnostics.process.standardoutput.aspx
                // Note  If you start a process that writes enough text to the redirected StandardError or 
                // StandardOutput streams to fill the redirection buffer, deadlocks can occur. 
                // In particular, your parent process might call the WaitForExit method to wait for the child 
                // to exit. Or, your process might call the Read method to read the stream to the end. Use 
                // one of the following asynchronous methods to avoid this problem: BeginErrorReadLine, 
                // BeginOutputReadLine, or BeginRead.
                string errorText = null;
                // stderr is drained on its own thread while this thread drains stdout, so neither
                // pipe can fill up and stall the child.
                Thread errorReader = new Thread(delegate() { errorText = process.StandardError.ReadToEnd(); });
                errorReader.Start();

                stdout = process.StandardOutput.ReadToEnd();
                // Joins before reading errorText, because the value is set by the reader thread.
                errorReader.Join();
                process.WaitForExit();
                stderr = errorText;
                if (process.ExitCode != 0)
                {
                    throw ExternalProgramException( startInfo, process.ExitCode, stdout, stderr, logFileName );
                }
            }
        }

        static Exception ExternalProgramException(ProcessStartInfo startInfo, int exitCode, string stdout, string stderr, string logFileName)
        {
            string message = string.Format(
                "Внешняя программа {0} с параметрами {1} закончилась с кодом выхода {2}.\r\nStdOut:\r\n{3}\r\nStdErr:\r\n{4}",
                startInfo.FileName, startInfo.Arguments, exitCode, stdout, stderr);

            // The log file is optional; a null or missing file leaves it out of the message.
            if (logFileName != null && File.Exists(logFileName))
            {
                message += string.Format("\r\nLogfile {0}:\r\n", Path.GetFileName(logFileName));
                byte[] buff = File.ReadAllBytes(logFileName);

                // little hack, I don't know exactly why but chars equal to 0 
                // in notepad - is a wrong chars
                char[] chars = Encoding.UTF8.GetChars(buff);

                // NUL characters in the decoded log are replaced with spaces, so the message holds
                // no zero characters.
                for (int i = 0; i < chars.Length; i++)
                    if (chars[i] == 0)
                        chars[i] = ' ';

                message += new string(chars);
            }
            return new Exception( message );
        }

        private static ProcessStartInfo PrepareStartInfo(string command, string commandline, string workdir)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo(command);
            // Code page 866 decodes both output streams.
            Encoding encoding = Encoding.GetEncoding(866);
            startInfo.Arguments = commandline;
            startInfo.WorkingDirectory = workdir;
            startInfo.RedirectStandardError = true; // Перенаправляем ошибки в поток
            startInfo.StandardErrorEncoding = encoding; // Кодировка для ошибок
            startInfo.RedirectStandardOutput = true; // Перенаправляем вывод в поток
            startInfo.StandardOutputEncoding = encoding; // Кодировка для вывода
            // Redirecting the streams requires UseShellExecute to be false.
            startInfo.UseShellExecute = false; // Не использовать ShellExecute (нужно для перенаправления потоков)
            startInfo.CreateNoWindow = true; // Если true - то консоль не создается
            return startInfo;
        }

        /// <summary>
        /// Never throws. After a non-zero exit, stdout and stderr still hold the output, because
        /// Exec sets them before throwing. If the start itself fails, they stay empty.
        /// </summary>
        public static void SafeExec(string command, string args, string workdir, out string stdout, out string stderr, string logFileName)
        {
            stdout = "";
            stderr = "";
            try
            {
                Exec( command, args, workdir, out stdout, out stderr, logFileName );
            }
            catch
            {
            }
        }

    }
}
