/*
 * Tests the file logging set up by Logger and how ProcessHlp runs shell commands: decoding of
 * output, the working directory, and failure reports that carry both outputs and a log.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace PrilaNo.Diagnostics.Tests
{
    public class LoggingAndProcessTests
    {
        [Fact]
        public void EnableLoggingWritesTraceAndUiThreadExceptionsOnceToTheLogFile()
        {
            string file = Path.GetTempFileName();
            // Set before EnableLogging, so the trace line and the UI thread exception both go to
            // this temporary file.
            Logger.Current.FileName = file;
            Logger.EnableLogging();
            // The second call must not add a second handler, since the exception text is asserted
            // to appear exactly once.
            Logger.EnableLogging();

            Trace.WriteLine("trace line for the log");
            Application.OnThreadException(new InvalidOperationException("UI thread failure"));

            string text = File.ReadAllText(file);
            Assert.Contains("trace line for the log", text);
            Assert.Single(Regex.Matches(text, "UI thread failure"));
        }

        [Fact]
        public void ExecWaitsForTheExitAndDecodesCodePage866()
        {
            // pwd prints no trailing slash, so a slash at the end of GetTempPath is trimmed for
            // the stderr comparison.
            string workdir = Path.GetTempPath().TrimEnd('/');
            string stdout = null, stderr = null;
            // Only the outputs of the last of the twenty runs are asserted.
            for (int i = 0; i < 20; i++)
                ProcessHlp.Exec("sh", "-c \"printf '\\217\\340\\250'; pwd >&2\"", workdir, out stdout, out stderr);

            Assert.Equal("При", stdout);
            Assert.Equal(workdir + "\n", stderr);
        }

        [Fact]
        public void FailingExecThrowsWithOutputsAndLogWhileSafeExecKeepsThem()
        {
            string log = Path.GetTempFileName();
            // The log holds a NUL byte, and the message is expected to show it as a space, as "log
            // text".
            File.WriteAllBytes(log, Encoding.UTF8.GetBytes("log\0text"));
            string args = "-c \"echo out; echo bad >&2; exit 3\"";
            string stdout, stderr;

            Exception e = Assert.Throws<Exception>(() => ProcessHlp.Exec("sh", args, null, out stdout, out stderr, log));
            Assert.Contains("кодом выхода 3", e.Message);
            Assert.Contains("out", e.Message);
            Assert.Contains("bad", e.Message);
            Assert.Contains("log text", e.Message);

            // For the same failing command, SafeExec throws nothing and still returns both
            // outputs.
            ProcessHlp.SafeExec("sh", args, null, out stdout, out stderr, log);
            Assert.Equal("out\n", stdout);
            Assert.Equal("bad\n", stderr);
        }
    }
}
