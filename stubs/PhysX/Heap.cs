// Stand-in for the native PhysX SDK 2.8: the memory behind every pointer it hands out, and the state the
// stand-in keeps for each. A pointer that was never handed out, or was freed already, is refused as the native
// heap would crash on it.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal static unsafe class Heap
{
    private static readonly Dictionary<IntPtr, object> blocks = new Dictionary<IntPtr, object>();

    public static T* New<T>(object state) where T : unmanaged
    {
        IntPtr p = Marshal.AllocHGlobal(sizeof(T));
        byte* b = (byte*)p;
        for (int i = 0; i < sizeof(T); i++)
            b[i] = 0;
        lock (blocks)
            blocks.Add(p, state ?? new object());
        return (T*)p;
    }

    public static S State<S>(void* p) where S : class
    {
        object s;
        lock (blocks)
            if (p == null || !blocks.TryGetValue((IntPtr)p, out s))
                throw new AccessViolationException("PhysX: the pointer was freed or never allocated");
        return (S)s;
    }

    public static void Delete(void* p)
    {
        lock (blocks)
            if (p == null || !blocks.Remove((IntPtr)p))
                throw new AccessViolationException("PhysX: the pointer was freed or never allocated");
        Marshal.FreeHGlobal((IntPtr)p);
    }
}
