/*
 * Hands out log4net-backed loggers and sets up log4net once per process on the first GetLogger
 * call. Configure runs under a lock and registers the KEY and NETWORK levels. It then applies the
 * configuration file's log4net section if there is one, or else attaches a single file appender to
 * the root. Each public logging method goes through Log, which passes this type to log4net so the
 * reported location is the caller's.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Text;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Layout;

namespace ELVAZO.NetworkClient
{
    /// <summary>
    /// IElvazoClientLog over log4net. Unless the program's configuration file has a log4net
    /// section, every process writes its own session log
    /// %APPDATA%\ELVAZO Network Client .NET\Log\NCSESSION__&lt;start time as FILETIME&gt;.log:
    /// UTF-7, CRLF, lines "&lt;ms since start&gt; [&lt;thread&gt;] &lt;LEVEL&gt; &lt;logger&gt; - &lt;message&gt;".
    /// </summary>
    public class ElvazoClientLogger : IElvazoClientLog
    {
        /// <summary>
        /// log4net's Info is 40000 and Warn is 60000, so KEY (50000) and NETWORK (45000) fall
        /// between them and pass the default appender's Info threshold.
        /// </summary>
        public static readonly Level KeyLevel = new Level(50000, "KEY");
        public static readonly Level NetworkLevel = new Level(45000, "NETWORK");

        public const string FilePrefix = "NCSESSION__";
        /// <summary>
        /// %timestamp prints milliseconds since the program started; the pattern supplies its own
        /// CRLF.
        /// </summary>
        public const string LinePattern = "%timestamp [%thread] %level %logger - %message\r\n";

        public static readonly string LogPath = Path.Combine(Environment.ExpandEnvironmentVariables("%APPDATA%"), "ELVAZO Network Client .NET", "Log");

        private static readonly object configLock = new object();
        /// <summary>
        /// Guarded by configLock and set before any setup work, so every later call returns at
        /// once, whatever the first attempt did.
        /// </summary>
        private static bool configured;

        private readonly ILog log;

        private ElvazoClientLogger(ILog log)
        {
            this.log = log;
        }

        public static IElvazoClientLog GetLogger(Type type)
        {
            Configure();
            return new ElvazoClientLogger(LogManager.GetLogger(type));
        }

        private static void Configure()
        {
            lock (configLock)
            {
                if (configured)
                {
                    return;
                }
                configured = true;

                var repository = LogManager.GetRepository();
                // Registering the levels in the LevelMap lets a configuration file name KEY and
                // NETWORK, and makes them print under those names.
                repository.LevelMap.Add(KeyLevel);
                repository.LevelMap.Add(NetworkLevel);

                // When the section exists, its settings replace the default file appender
                // entirely.
                if (ConfigurationManager.GetSection("log4net") != null)
                {
                    XmlConfigurator.Configure();
                    return;
                }

                Directory.CreateDirectory(LogPath);
                var layout = new PatternLayout(LinePattern);
                layout.ActivateOptions();
                // The file name uses DateTime.Now.ToFileTime(), a count of 100-ns ticks since 1601
                // written in invariant digits, so each start normally gets its own file.
                var appender = new FileAppender
                {
                    File = Path.Combine(LogPath, FilePrefix + DateTime.Now.ToFileTime().ToString(CultureInfo.InvariantCulture) + ".log"),
                    AppendToFile = true,
                    Encoding = Encoding.UTF7,
                    Layout = layout,
                    Threshold = Level.Info
                };
                // The appender opens its file only here, after all properties are set; it must
                // come before BasicConfigurator uses it.
                appender.ActivateOptions();
                BasicConfigurator.Configure(appender);
            }
        }

        private void Log(Level level, string message, Exception exception = null)
        {
            // Passing this type as the stack boundary makes log4net report the method that called
            // the wrapper, not ElvazoClientLogger itself.
            this.log.Logger.Log(typeof(ElvazoClientLogger), level, message, exception);
        }

        public void Debug(string message)
        {
            Log(Level.Debug, message);
        }

        public void DebugFormat(string format, params object[] args)
        {
            // Checked first so string.Format is skipped when debug output is off.
            if (this.log.IsDebugEnabled)
            {
                Log(Level.Debug, Format(format, args));
            }
        }

        public void DebugException(Exception exception, string message)
        {
            Log(Level.Debug, message, exception);
        }

        public void DebugFormatException(Exception exception, string format, params object[] args)
        {
            if (this.log.IsDebugEnabled)
            {
                Log(Level.Debug, Format(format, args), exception);
            }
        }

        public void Key(string format, params object[] args)
        {
            Log(KeyLevel, Format(format, args));
        }

        public void Client(string message)
        {
            Log(Level.Info, message);
        }

        public void ClientFormat(string format, params object[] args)
        {
            Log(Level.Info, Format(format, args));
        }

        public void Error(string message, Exception exception = null)
        {
            Log(Level.Error, message, exception);
        }

        public void Network(bool received, string line)
        {
            Log(NetworkLevel, (received ? "R: " : "S: ") + line);
        }

        private static string Format(string format, object[] args)
        {
            // Without arguments the text is returned unformatted, so braces in a plain message
            // stay as written; "a{0}" with argument 1 gives "a1".
            return args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args);
        }
    }
}
