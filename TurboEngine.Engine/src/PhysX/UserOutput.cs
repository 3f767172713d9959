/*
 * Sends PhysX messages, assertion reports and errors to the console with a "PhysX: " prefix,
 * dropping the file, line and error code. Assertions answer Continue, so the simulation goes on.
 */
using System;
using GalreNia.PhysX;

namespace TurboEngine.Engine.PhysX
{
    public class UserOutput : UserOutputStream
    {
        public override void Print(string message)
        {
            Console.WriteLine("PhysX: " + message);
        }

        public override AssertResponse ReportAssertionViolation(string message, string file, int lineNumber)
        {
            Console.WriteLine("PhysX: " + message);
            return AssertResponse.Continue;
        }

        public override void ReportError(ErrorCode errorCode, string message, string file, int lineNumber)
        {
            Console.WriteLine("PhysX: " + message);
        }
    }
}
