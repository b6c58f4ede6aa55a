using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Logging.Contract;
using Melvetor.Squid.Logging.Log4Net.Glue;

namespace Examples
{
    /// <summary>
    /// Melvetor.Squid.Logging with log4net: messages logged through the glue's log service land in
    /// the log file that the shipped log4net.config names (logs/ beside the program).
    /// </summary>
    public static class LoggingExample
    {
        public static async Task RunAsync()
        {
            var builder = new ContainerBuilder();
            builder.RegisterLog4NetLoggingService();
            using (var container = builder.Build())
            {
                var log = container.Resolve<ILogService>();
                var run = "run " + Guid.NewGuid().ToString("N").Substring(0, 6);

                log.LogMessage($"[{run}] printer ZT410 connected", ErrorLevel.Info);
                log.LogMessage($"[{run}] ribbon low on ZT410", ErrorLevel.Warn);
                var printed = log.LogIfError(() => throw new IOException("printer went offline"), $"[{run}] label 17 not printed");
                log.LogMessage($"[{run}] done", ErrorLevel.Info);
                Console.WriteLine($"LogIfError returned {printed} (the failure was logged, not thrown)");

                // The service writes from a queue: wait until the last message is in the file.
                var logFile = "";
                for (var i = 0; i < 100 && logFile.Length == 0; i++)
                {
                    await Task.Delay(100);
                    logFile = Directory.GetFiles(log.GetLogFilePath()).FirstOrDefault(f => Read(f).Contains($"[{run}] done")) ?? "";
                }

                // This run's entries, from the start of the line holding its first message.
                var text = Read(logFile);
                var first = text.IndexOf($"[{run}]", StringComparison.Ordinal);
                Console.WriteLine($"{logFile}:");
                Console.Write(text.Substring(text.LastIndexOf('\n', first) + 1));
            }
        }

        private static string Read(string file)
        {
            using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
