using System;
using System.Runtime.InteropServices;

namespace GalreNia.PhysX
{
	/// <summary>
	/// Strings as the native calls take and give them: ANSI, null-terminated.
	/// </summary>
	internal static unsafe class Functions
	{
		public static sbyte* ManagedToUnmanagedString(string value)
		{
			return value == null ? null : (sbyte*)Marshal.StringToHGlobalAnsi(value);
		}

		public static string UnmanagedToManagedString(sbyte* value)
		{
			return value == null ? null : new string(value);
		}
	}
}
