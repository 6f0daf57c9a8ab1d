using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using BkLogger;
using Xunit;

namespace BkLogger.Tests
{
    public class LoggerTests
    {
        // Every line of every log file under the working folder's Logs, with the file's name.
        private static string[] LinesEndingWith(string text, out string[] fileNames)
        {
            var files = Directory.GetFiles(Path.Combine(Environment.CurrentDirectory, "Logs"), "*.log");
            var hits = files.SelectMany(f => File.ReadAllLines(f).Where(l => l.EndsWith(text)).Select(l => new { f, l })).ToArray();
            fileNames = hits.Select(h => Path.GetFileName(h.f)).ToArray();
            return hits.Select(h => h.l).ToArray();
        }

        [Fact]
        public void InfoAndErrorLinesLandStampedInTheHourlyLogFile()
        {
            string marker = Guid.NewGuid().ToString("N");
            Logger.Instance.Info("info " + marker);
            Logger.Instance.Error("error " + marker);

            string[] names;
            string[] info = LinesEndingWith("info " + marker, out names);
            Assert.Single(info);
            Assert.Matches(@"^\d{4}-\d{2}-\d{2} \d{2}:\d{2}:\d{2} \[Info\] info " + marker + "$", info[0]);
            Assert.Matches(@"^\d{8}-\d{2}\.log$", names[0]);
            Assert.Equal(DateTime.Now.ToString("yyyyMMdd"), names[0].Substring(0, 8));

            string[] error = LinesEndingWith("error " + marker, out names);
            Assert.Single(error);
            Assert.Matches(@"^\d{4}-\d{2}-\d{2} \d{2}:\d{2}:\d{2} \[Error\] error " + marker + "$", error[0]);
        }

        [Fact]
        public void LogLevelMaskTwelveKeepsWarnAndErrorOnly()
        {
            string marker = Guid.NewGuid().ToString("N");
            try
            {
                Logger.Instance.SetLogLevel(12);
                Logger.Instance.Debug("debug " + marker);
                Logger.Instance.Info("info " + marker);
                Logger.Instance.Warn("warn " + marker);
                Logger.Instance.Error("error " + marker);
            }
            finally
            {
                Logger.Instance.SetLogLevel(15);
            }

            string[] names;
            Assert.Empty(LinesEndingWith("debug " + marker, out names));
            Assert.Empty(LinesEndingWith("info " + marker, out names));
            Assert.Single(LinesEndingWith("[Warn] warn " + marker, out names));
            Assert.Single(LinesEndingWith("[Error] error " + marker, out names));
        }
    }
}
