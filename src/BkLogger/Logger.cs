/*
 * Writes timestamped, level-tagged lines to an hourly-named file under a Logs folder, and echoes
 * them to the console, through one shared instance. The constructor runs Create once to fix the
 * file path and make the folder. Debug, Info, Warn and Error each test their bit in the LogLevel
 * mask before passing a prefixed message to Log.
 */
using System;
using System.IO;

namespace BkLogger
{
    /// <summary>
    /// 아래와 같이 Instance를 호출해서 사용하면 됩니다.
    /// 
    /// Logger.Instance.Info("asdf");
    /// </summary>
    public sealed class Logger
    {
        /// <summary>
        /// Built by the static initializer, so Create runs once per process and the file name keeps
        /// the hour it was made in for the process's whole lifetime.
        /// </summary>
        private static readonly Logger _instance = new Logger();
        
        public static Logger Instance
        {
            get
            {
                return _instance;
            }
        }

        private string LogFile;

        // 로그 레벨..
        // Debug : 1 1
        // Info : 2 10
        // Warn : 4 100
        // Error : 8 1000

        private int LogLevel = 15;

        private Logger()
        {
            this.Create();
        }

        private bool Create()
        {
            string sLogFolder = Environment.CurrentDirectory + @"\Logs";

            LogFile = sLogFolder + @"\" + DateTime.Now.ToString("yyyyMMdd-HH") + ".log";

            DirectoryInfo dirinfo = new DirectoryInfo(sLogFolder);
            if (!dirinfo.Exists)
            {
                dirinfo.Create();
                
                if ((dirinfo.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden)
                    dirinfo.Attributes |= FileAttributes.Hidden;
            }

            return true;
        }

        /// <summary>
        /// Replaces the whole mask. With the bits listed above, 12 keeps only Warn and Error, and 0
        /// silences every level.
        /// </summary>
        public void SetLogLevel(int level)
        {
            LogLevel = level;
        }

        public void Debug(string log)
        {
            if ((LogLevel & (int)LOG_LEVEL.DEBUG) != 0)
            {
                Log("[Debug] " + log);
            }
        }

        public void Info(string log)
        {
            if ((LogLevel & (int)LOG_LEVEL.INFO) != 0)
            {
                Log("[Info] " + log);
            }
        }

        public void Warn(string log)
        {
            if ((LogLevel & (int)LOG_LEVEL.WARN) != 0)
            {
                Log("[Warn] " + log);
            }
        }

        public void Error(string log)
        {
            if ((LogLevel & (int)LOG_LEVEL.ERROR) != 0)
            {
                Log("[Error] " + log);
            }
        }

        private void Log(string log)
        {
            try
            {
                // Opens in append mode and closes on each call. Any exception is discarded, so a
                // failed write also skips the console echo and never reaches the caller.
                using (StreamWriter sw = new StreamWriter(LogFile, true))
                {
                    string tmp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + log;
                    sw.WriteLine(tmp);
                    Console.WriteLine(tmp);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
