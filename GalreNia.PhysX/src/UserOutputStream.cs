using System;

namespace GalreNia.PhysX
{
	public enum AssertResponse
	{
		Continue = 0,
		Ignore = 1,
		Breakpoint = 2
	}

	public enum ErrorCode
	{
		NoError = 0,
		InvalidParameter = 1,
		InvalidOperation = 2,
		OutOfMemory = 3,
		InternalError = 4
	}

	/// <summary>
	/// Receives the SDK's errors, assertion violations and printed messages.
	/// </summary>
	public abstract class UserOutputStream
	{
		private unsafe NxUserOutputStream* _outputStream;
		// Kept so that the callback the native stream holds stays alive as long as this object.
		private readonly NxReportErrorCallback _reportError;

		protected unsafe UserOutputStream()
		{
			_reportError = (code, message, file, line) => ReportError((ErrorCode)code, message, file, line);
			_outputStream = NativeMethods.NxUserOutputStream_New(_reportError);
		}

		public abstract void Print(string message);

		public abstract AssertResponse ReportAssertionViolation(string message, string file, int lineNumber);

		public abstract void ReportError(ErrorCode errorCode, string message, string file, int lineNumber);

		internal unsafe NxUserOutputStream* UnmanagedPointer
		{
			get { return _outputStream; }
		}
	}

	/// <summary>
	/// Writes the SDK's messages to the console.
	/// </summary>
	public class ConsoleOutputStream : UserOutputStream
	{
		public override void Print(string message)
		{
			Console.WriteLine(message);
		}

		public override AssertResponse ReportAssertionViolation(string message, string file, int lineNumber)
		{
			Console.WriteLine(message);
			return AssertResponse.Continue;
		}

		public override void ReportError(ErrorCode errorCode, string message, string file, int lineNumber)
		{
			Console.WriteLine(errorCode + ": " + message);
		}
	}

	public class PhysXException : Exception
	{
		public PhysXException(string message) : base(message)
		{
		}
	}
}
