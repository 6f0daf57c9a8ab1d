/*
 * Writes marker-tagged lines through the shared Logger.Instance, then scans every .log file under
 * the working folder's Logs for lines ending with that marker, checking the stamp, the level tag
 * and the file name. The level test restores the singleton's mask in a finally block because both
 * tests share it.
 */
using System;
using System.IO;
using System.Linq;
using BkLogger;
using Xunit;

namespace BkLogger.Tests
{
    public class LoggerTests
    {
        // The lines ending with text in the log files under the working folder's Logs, each with
        // its file's name.
        private static (string File, string Line)[] LinesEndingWith(string text)
        {
            var files = Directory.GetFiles(Path.Combine(Environment.CurrentDirectory, "Logs"), "*.log");
            return files.SelectMany(f => File.ReadAllLines(f).Where(l => l.EndsWith(text)).Select(l => (Path.GetFileName(f), l))).ToArray();
        }

        [Fact]
        public void InfoAndErrorLinesLandStampedInTheHourlyLogFile()
        {
            // The "N" format gives 32 hex digits, so lines from earlier runs never match.
            string marker = Guid.NewGuid().ToString("N");
            Logger.Instance.Info("info " + marker);
            Logger.Instance.Error("error " + marker);

            var info = LinesEndingWith("info " + marker);
            Assert.Single(info);
            Assert.Matches(@"^\d{4}-\d{2}-\d{2} \d{2}:\d{2}:\d{2} \[Info\] info " + marker + "$", info[0].Line);
            // Only the shape of the name is checked here; the next line ties its first eight
            // digits to today's date.
            Assert.Matches(@"^\d{8}-\d{2}\.log$", info[0].File);
            Assert.Equal(DateTime.Now.ToString("yyyyMMdd"), info[0].File.Substring(0, 8));

            var error = LinesEndingWith("error " + marker);
            Assert.Single(error);
            Assert.Matches(@"^\d{4}-\d{2}-\d{2} \d{2}:\d{2}:\d{2} \[Error\] error " + marker + "$", error[0].Line);
        }

        [Fact]
        public void LogLevelMaskTwelveKeepsWarnAndErrorOnly()
        {
            string marker = Guid.NewGuid().ToString("N");
            try
            {
                // 12 is 8 plus 4; the asserts below expect Warn and Error kept and Debug and Info
                // dropped.
                Logger.Instance.SetLogLevel(12);
                Logger.Instance.Debug("debug " + marker);
                Logger.Instance.Info("info " + marker);
                Logger.Instance.Warn("warn " + marker);
                Logger.Instance.Error("error " + marker);
            }
            finally
            {
                // Runs even if a call throws, so later tests see the mask at 15 again.
                Logger.Instance.SetLogLevel(15);
            }

            Assert.Empty(LinesEndingWith("debug " + marker));
            Assert.Empty(LinesEndingWith("info " + marker));
            Assert.Single(LinesEndingWith("[Warn] warn " + marker));
            Assert.Single(LinesEndingWith("[Error] error " + marker));
        }
    }
}
