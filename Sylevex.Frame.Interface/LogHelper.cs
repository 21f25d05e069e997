/*
 * Writes log messages through two log4net loggers, "loginfo" and "logerror", each tagged with its
 * MessageDirector category in brackets. Each write runs on a background task, so calls return at
 * once and entries may land out of order.
 */
using log4net;
using Sylevex.Frame.Interface;
using System.Threading.Tasks;

namespace Sylevex.Frame.Interface {
    public class LogHelper {
        private static readonly ILog loginfo = LogManager.GetLogger("loginfo");
        private static readonly ILog logerror = LogManager.GetLogger("logerror");

        public static void ErrorLog(System.Exception ex, MessageDirector type = MessageDirector.Exception) {
            // Flattens message, source, failing method and stack trace into one text entry instead
            // of passing the exception object.
            Task.Factory.StartNew(() => logerror.Error($"【{type}】-" + ex.Message + "\r\n" + ex.Source + "\r\n" + $"{ex.TargetSite}\r\n" + ex.StackTrace));
        }

        public static void ErrorLog(string msg, MessageDirector type = MessageDirector.Exception, System.Exception ex = null) {
            Task.Factory.StartNew(() => logerror.Error($"【{type}】-{msg}", ex));
        }

        public static void InfoLog(string msg, MessageDirector type = MessageDirector.Common) {
            Task.Factory.StartNew(() => loginfo.Info($"【{type}】-{msg}"));
        }
    }
}
