using System.IO;
using NLog;
using NLog.Config;
using NLog.Layouts;
using NLog.Targets;

namespace BribeVia.Droid.Services
{
    public interface ILogService
    {
        string GetCurrentLogPath();
        string GetLogs();
    }

    // The app's log file in the device's files dir; every NLog logger of the app writes there.
    public class LogService : ILogService
    {
        static LogService()
        {
            var config = new LoggingConfiguration();
            // The path is taken at each write, so it follows the device's files dir.
            var file = new FileTarget("file")
            {
                FileName = Layout.FromMethod(e => CurrentLogPath),
                Layout = "${longdate} ${level:uppercase=true} ${logger} ${message} ${exception}"
            };
            config.AddRuleForAllLevels(file);
            LogManager.Configuration = config;
        }

        static string CurrentLogPath => Path.Combine(Android.App.Application.Context.FilesDir.AbsolutePath, "logs", "bribevia.log");

        public static Logger GetLogger(string name)
        {
            return LogManager.GetLogger(name);
        }

        public string GetCurrentLogPath()
        {
            return CurrentLogPath;
        }

        public string GetLogs()
        {
            if (!File.Exists(CurrentLogPath))
                return string.Empty;
            using (var stream = new FileStream(CurrentLogPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
