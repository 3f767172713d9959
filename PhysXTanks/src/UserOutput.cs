using System;
using GalreNia.PhysX;

namespace PhysXTanks
{
    /// <summary>
    /// Receives the PhysX engine's messages, assertion reports and errors and writes each to the
    /// console with a "PhysX: " prefix. File names, line numbers and error codes are not printed.
    /// </summary>
    public class UserOutput : UserOutputStream
    {
        public override void Print(string message)
        {
            Console.WriteLine("PhysX: " + message);
        }

        public override AssertResponse ReportAssertionViolation(string message, string file, int lineNumber)
        {
            Console.WriteLine("PhysX: " + message);
            // Continue tells the engine to go on past the failed assertion rather than stop.
            return AssertResponse.Continue;
        }

        public override void ReportError(ErrorCode errorCode, string message, string file, int lineNumber)
        {
            Console.WriteLine("PhysX: " + message);
        }
    }
}
