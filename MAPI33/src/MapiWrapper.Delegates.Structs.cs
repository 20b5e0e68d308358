/*
 * Holds a GCHandle as an int in a 4-byte slot. Copy gives the target slot its own new handle to
 * the same managed object, and Release frees a slot's handle and sets the slot to zero.
 */
using System;
using Microsoft.VisualC;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size=4), NativeCppClass, MiscellaneousBits(0X41), DebugInfoInPDB]
internal struct GCRoot
{
    [SpecialName]
    public static unsafe void Copy(GCRoot* target, GCRoot* source)
    {
        // The source slot's int is turned back into a GCHandle, so the slot must hold a live
        // handle value.
        IntPtr sourcePtr = new IntPtr(*((int*)source));
        GCHandle handle = (GCHandle)sourcePtr;
        // A new handle is allocated instead of copying the int, so source and target each own a
        // handle and each must be released on its own.
        IntPtr copy = (IntPtr)GCHandle.Alloc(handle.Target);
        *((int*)target) = copy.ToInt32();
    }

    [SpecialName]
    public static unsafe void Release(GCRoot* target)
    {
        IntPtr targetPtr = new IntPtr(*((int*)target));
        GCHandle handle = (GCHandle)targetPtr;
        // The slot is zeroed after Free. Turning zero back into a GCHandle throws, so each slot
        // can be released only once.
        handle.Free();
        *((int*)target) = 0;
    }
}
