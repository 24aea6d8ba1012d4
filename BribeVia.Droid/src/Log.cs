/*
 * Writes the app's messages through one NLog logger named BribeVia. The tagged overloads prefix
 * the tag; for example, Debug("Net", "{0} items", 3) logs "Net: 3 items".
 */
using BribeVia.Droid.Services;
using NLog;

namespace BribeVia.Droid
{
    // The app's log, written through NLog to the file that LogService names.
    public static class Log
    {
        static readonly Logger Logger = LogService.GetLogger("BribeVia");

        public static void Debug(string message)
        {
            Logger.Debug(message);
        }

        public static void Info(string message)
        {
            Logger.Info(message);
        }

        public static void Debug(string tag, string format, params object[] args)
        {
            Logger.Debug(tag + ": " + string.Format(format, args));
        }

        /// <summary>
        /// Unlike the tagged Debug, the message is not formatted.
        /// </summary>
        public static void Info(string tag, string message)
        {
            Logger.Info(tag + ": " + message);
        }
    }
}
