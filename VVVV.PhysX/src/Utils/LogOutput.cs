/*
 * Routes the PhysX core's output stream into the owning Scene node's log: prints become messages,
 * assertion violations become warnings and errors become errors. It also maps vvvv log levels to
 * the V1 enum.
 */
using VVVV.PhysX.Nodes;
using VVVV.Core.Logging;
using GalreNia.PhysX;
using VVVV.PluginInterfaces.V1;

namespace VVVV.PhysX.Utils
{
    public class LogOutput : UserOutputStream
    {
        VVVV.PhysX.Nodes.Scene scene;

        public LogOutput(VVVV.PhysX.Nodes.Scene sc)
            : base()
        {
            scene = sc;
        }

        public override void Print(string message)
        {
            scene.Log(LogType.Message, message);
        }

        public override AssertResponse ReportAssertionViolation(string message, string file, int lineNumber)
        {
            scene.Log(LogType.Warning, message);
            // Returns Continue, so an assertion only logs a warning and the engine carries on.
            return AssertResponse.Continue;
        }

        public override void ReportError(ErrorCode errorCode, string message, string file, int lineNumber)
        {
            scene.Log(LogType.Error, message);
        }

        /// <summary>
        /// Debug, Error and Warning map to their V1 counterparts; any other level becomes Message.
        /// </summary>
        public static TLogType LogTypeToV1(LogType logType)
        {
            switch (logType)
            {
                case LogType.Debug:
                    return TLogType.Debug;
                case LogType.Error:
                    return TLogType.Error;
                case LogType.Warning:
                    return TLogType.Warning;
                default:
                    return TLogType.Message;
            }
        }
    }
}
