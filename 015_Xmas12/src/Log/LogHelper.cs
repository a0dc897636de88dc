/*
 * Routes the programs' logging through NLog. LogHelper holds one logger named "Xmas12" and
 * forwards each level to it, and CreateConfigFileLogger loads the rules of an XML config file. The
 * remaining types under the Xmas12.Log namespaces derive from or forward to the NLog type of the
 * same name. They add only an enum conversion or a typed cast.
 */
namespace Xmas12.Log
{
    /// <summary>
    /// The programs' log: writes through NLog with the rules of the nlog.config shipped beside them
    /// (a logs folder next to the program).
    /// </summary>
    public static class LogHelper
    {
        /// <summary>
        /// Taken at type load, so the level methods work before any config file is loaded;
        /// CreateConfigFileLogger fetches it again after loading one.
        /// </summary>
        private static NLog.Logger _Logger = NLog.LogManager.GetLogger("Xmas12");

        /// <summary>Loads an NLog config file; a relative path is taken from the program folder.</summary>
        public static void CreateConfigFileLogger(string configFilePath)
        {
            // Example: "nlog.config" becomes that file in AppDomain.CurrentDomain.BaseDirectory,
            // while a rooted path is used unchanged.
            string path = Path.IsPathRooted(configFilePath)
                ? configFilePath
                : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, configFilePath);
            // Setting the global configuration applies its targets and rules to every NLog logger
            // in the process, not only to this one.
            NLog.LogManager.Configuration = new NLog.Config.XmlLoggingConfiguration(path);
            _Logger = NLog.LogManager.GetLogger("Xmas12");
        }

        /// <summary>
        /// message is an NLog message template whose placeholders are filled from args in order.
        /// </summary>
        public static void Debug(string message, params object[] args) => _Logger.Debug(message, args);

        public static void Info(string message, params object[] args) => _Logger.Info(message, args);

        public static void Warn(string message, params object[] args) => _Logger.Warn(message, args);

        public static void Error(string message, params object[] args) => _Logger.Error(message, args);

        /// <summary>
        /// Logs the exception with its own message as the text; a null exception gives a null
        /// message.
        /// </summary>
        public static void Error(Exception ex) => _Logger.Error(ex, ex?.Message);
    }

    /// <summary>The NLog log levels under this namespace.</summary>
    public static class LogLevel
    {
        public static readonly NLog.LogLevel Trace = NLog.LogLevel.Trace;
        public static readonly NLog.LogLevel Fatal = NLog.LogLevel.Fatal;
    }

    public class Logger : NLog.Logger
    {
    }

    /// <summary>An own NLog factory whose loggers are Xmas12.Log.Logger.</summary>
    public class LogFactory : NLog.LogFactory
    {
        /// <summary>
        /// The base factory creates the logger as type Logger, so the cast holds; new hides NLog's
        /// untyped GetLogger.
        /// </summary>
        public new Logger GetLogger(string name) => (Logger)GetLogger(name, typeof(Logger));
    }

    public static class LogManager
    {
        public static NLog.Config.LoggingConfiguration Configuration
        {
            get => NLog.LogManager.Configuration;
            set => NLog.LogManager.Configuration = value;
        }
    }
}

namespace Xmas12.Log.Config
{
    public class LoggingConfiguration : NLog.Config.LoggingConfiguration
    {
    }

    public class LoggingRule : NLog.Config.LoggingRule
    {
        public LoggingRule(string loggerNamePattern, NLog.Targets.Target target) : base(loggerNamePattern, target)
        {
        }
    }
}

namespace Xmas12.Log.Targets
{
    public enum ArchiveNumberingMode
    {
        Sequence = NLog.Targets.ArchiveNumberingMode.Sequence,
    }

    public class FileTarget : NLog.Targets.FileTarget
    {
        public new ArchiveNumberingMode ArchiveNumbering
        {
            // Sequence takes its value from NLog's own member, so this cast back selects the same
            // NLog mode.
            set => base.ArchiveNumbering = (NLog.Targets.ArchiveNumberingMode)value;
        }
    }
}

namespace Xmas12.Log.Layouts
{
    public static class Layout
    {
        public static NLog.Layouts.Layout FromString(string text) => NLog.Layouts.Layout.FromString(text);
    }
}
