/*
 * Extends log4net's rolling file appender so that it periodically deletes old log files. A
 * one-shot timer fires after RollFileIntervalHrs hours. Each firing runs CleanUp with a cutoff of
 * now minus DaysToKeep days and then re-arms the timer. CleanUp derives a file-name prefix from
 * the configured File. It then deletes files in that directory which start with the prefix and
 * were created before the cutoff. A first cleanup pass runs five seconds after construction.
 */
using log4net.Appender;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Melvetor.Squid.Logging.Log4Net.Appender
{
    public class DateTimeRollingFileAppender : RollingFileAppender
    {
        private int _rollFileIntervalMs;
        private double _rollFileIntervalHrs;
        private double _daysToKeep;
        private Timer _rollFileTimer;

        public double RollFileIntervalHrs
        {
            get
            {
                return _rollFileIntervalHrs;
            }
            set
            {
                _rollFileIntervalHrs = value;
                // A zero or negative interval falls back to 24 hours.
                if (_rollFileIntervalHrs <= 0)
                    _rollFileIntervalHrs = 24;
                // For example, 24 hours gives 24 * 60 * 60 * 1000 = 86,400,000 ms.
                _rollFileIntervalMs = (int)(_rollFileIntervalHrs * 60 * 60 * 1000);
                // The null check is needed because the constructor assigns this property before
                // the timer exists. A period of -1 arms a single firing.
                _rollFileTimer?.Change(_rollFileIntervalMs, -1);
            }
        }

        public double DaysToKeep
        {
            get
            {
                return _daysToKeep;
            }
            set
            {
                _daysToKeep = value;
                // A zero or negative retention falls back to 15 days.
                if (_daysToKeep <= 0)
                    _daysToKeep = 15;
            }
        }

        public DateTimeRollingFileAppender() : base()
        {
            // set defaults
            if (RollFileIntervalHrs <= 0)
                RollFileIntervalHrs = 24;
            if (DaysToKeep <= 0)
                DaysToKeep = 15;

            _rollFileIntervalMs = (int)(RollFileIntervalHrs * 60 * 60 * 1000);
            // A period of -1 makes the timer fire once. OnRollFileTimer re-arms it after each
            // cleanup, so a slow cleanup never overlaps the next one.
            _rollFileTimer = new Timer(OnRollFileTimer, null, _rollFileIntervalMs, -1);

            // try the clean up after system is up and running. Don't want to cause issues with start up
            Task.Factory.StartNew(async () =>
            {
                // The first pass is delayed five seconds and runs off the constructor's thread.
                await Task.Delay(5000);
                OnRollFileTimer(null);
            });
        }

        ~DateTimeRollingFileAppender()
        {
            // Setting both due time and period to -1 stops any further firing.
            _rollFileTimer?.Change(-1, -1);
        }

        private void OnRollFileTimer(object state)
        {
            // With DaysToKeep at 15, only files created more than 15 days before now are deleted.
            this.CleanUp(DateTime.Now.AddDays(-1 * this.DaysToKeep));

            _rollFileTimer?.Change(_rollFileIntervalMs, -1);
        }

        /// <summary>
        /// Deletes log files created before the given date.
        /// </summary>
        private void CleanUp(DateTime date)
        {
            try
            {
                string logDirectory = string.Empty;
                string logPrefix = string.Empty;

                // Any exception is swallowed by the catch below, for example a DatePattern longer
                // than the name or an empty prefix rejected by the overload.
                if (base.File != null)
                {
                    logDirectory = Path.GetDirectoryName(base.File);
                    string logfileName = Path.GetFileNameWithoutExtension(base.File);

                    logfileName = logfileName.Split('.')[0];
                    // For example, a name "webapp.old" becomes "webapp" after the split. A
                    // 3-character DatePattern then leaves the prefix "web".
                    logPrefix = logfileName.Substring(0, logfileName.Length - base.DatePattern.Length);

                    this.CleanUp(logDirectory, logPrefix, date);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Deletes the files with the given prefix in the log directory that were created before the given date.
        /// </summary>
        /// <param name="logDirectory">The log directory.</param>
        /// <param name="logPrefix">The log prefix.</param>
        /// <param name="date">The date.</param>
        /// <exception cref="System.ArgumentException">logDirectory or logPrefix is missing</exception>
        private void CleanUp(string logDirectory, string logPrefix, DateTime date)
        {
            if (string.IsNullOrEmpty(logDirectory))
                throw new ArgumentException("logDirectory is missing");
            if (string.IsNullOrEmpty(logPrefix))
                throw new ArgumentException("logPrefix is missing");

            DirectoryInfo dirInfo = new DirectoryInfo(logDirectory);
            if (!dirInfo.Exists)
                return;
            // The pattern matches every file whose name starts with the prefix.
            FileInfo[] files = dirInfo.GetFiles(String.Format("{0}*.*", logPrefix));

            if (files.Length == 0)
                return;
            foreach (FileInfo fileInfo in files)
            {
                // The age is judged by creation time, not by last write time.
                if (fileInfo.CreationTime < date)
                    fileInfo.Delete();
            }
        }
    }
}
