/*
 * Every method writes through one NLog logger named jalnoRo. When that logger is first created,
 * and only if NLog has no configuration yet, it installs a rule that writes to one log file per
 * day under the program's base directory.
 */
using NLog;
using NLog.Config;
using NLog.Targets;
using System;

namespace jalnoRo.Common
{
    /// <summary>
    /// 日志帮助类（NLog），写到程序目录下的 logs 文件夹
    /// </summary>
    public static class LogHelper
    {
        /// <summary>
        /// The static initializer runs CreateLogger once, before the first call to any logging
        /// method.
        /// </summary>
        private static readonly Logger logger = CreateLogger();

        private static Logger CreateLogger()
        {
            // An existing configuration is left as it is, so NLog settings already in place take
            // precedence over this default.
            if (LogManager.Configuration == null)
            {
                var config = new LoggingConfiguration();
                var file = new FileTarget("file")
                {
                    FileName = "${basedir}/logs/${shortdate}.log",
                    Layout = "${longdate} ${level:uppercase=true} ${message} ${exception:format=tostring}"
                };
                // Info through Fatal are written; Debug and Trace are dropped.
                config.AddRule(LogLevel.Info, LogLevel.Fatal, file);
                LogManager.Configuration = config;
            }
            return LogManager.GetLogger("jalnoRo");
        }

        public static void Error(string msg, Exception ex)
        {
            logger.Error(ex, msg);
        }

        public static void Error(Exception ex)
        {
            // The ?. keeps a null exception from throwing while its Message is read.
            logger.Error(ex, ex?.Message);
        }

        public static void Error(string msg)
        {
            logger.Error(msg);
        }

        public static void Info(string msg)
        {
            logger.Info(msg);
        }
    }
}
