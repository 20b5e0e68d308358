/*
 * Lets native code call managed callback objects through a table of delegates. CallbackManagedStub
 * holds the managed object and creates an unmanaged stub. It also registers slot 0 as the dispose
 * entry. Derived stubs put their own handlers into further slots and register each one with
 * Module1.DispatchCallbackStub. OnNotifyStub and ProgressStub pass the call on to the wrapped
 * object, cast to its interface, and report any exception as E_FAIL.
 */
#pragma warning disable 1591
namespace __MAPI33__INTERNALS__
{
    using System;
    using MAPI33;

    partial class CallbackManagedStub
    {
        /// <summary>
        /// Holds each registered delegate so it stays reachable for as long as this stub does. The
        /// array index matches the slot number passed to DispatchCallbackStub.
        /// </summary>
        protected System.Delegate[] vmt;
        unsafe private CallbackUnmanagedStub * stub;

        protected void NET_DisposeStub()
        {
            // Dispose is passed on only when the wrapped object implements IDisposable. Otherwise
            // the failed cast is ignored and nothing happens.
            try
            {
                ((IDisposable)original).Dispose();
            }
            catch (System.InvalidCastException)
            {
            }
        }
        
        unsafe internal CallbackManagedStub(Object orig)
        {
            original = orig; // Save reference - stops the GC reaping the call back
            stub = CreateStub();
            // With 32 entries, slot 0 is always dispose and derived classes may use slots 1 to 31.
            vmt = new System.Delegate[32];
            vmt[0] = new NET_Dispose_Delegate(NET_DisposeStub);
            Module1.DispatchCallbackStub(stub, 0, vmt[0]);
        }
        unsafe internal CallbackUnmanagedStub  * Stub()
        {
            return stub;
        }
        
        protected Object original;
    }
    class MAPIAdviseSinkManagedStub : CallbackManagedStub
    {
        unsafe protected int OnNotifyStub (uint Notif, _NOTIFICATION * Notifications)
        {
            try
            {
                // Converts Notif native records into a managed array. Notifications + i steps one
                // _NOTIFICATION at a time, and a Notif of 0 gives an empty array.
                MAPI33.MapiNotifications.NOTIFICATION [] notarray = new MAPI33.MapiNotifications.NOTIFICATION[Notif];
                for (uint i = 0; i < Notif; ++i)
                {
                    notarray[i] = _NOTIFICATION.ToMAPI33(Notifications + i);
                }
                return (int)((IMAPIAdviseSink)original).OnNotify(notarray);
            }
            catch (System.Exception)
            {
                // A failure in conversion or in the sink itself goes back to the native caller as
                // this code instead of an exception.
                return unchecked((int)0x80004005); // E_FAIL
            }
        }
        unsafe internal MAPIAdviseSinkManagedStub (object orig)
            : base(orig)
        {
            vmt[1] = new MAPIAdviseSinkOnNotifyDelegate(OnNotifyStub);
            Module1.DispatchCallbackStub(Stub(), 1, vmt[1]);
        }
    }
    partial class MAPIProgressManagedStub : CallbackManagedStub
    {
        protected int ProgressStub(uint Value, uint Count, uint Total)
        {
            try
            {
                return (int)((IMAPIProgress)original).Progress(Value, Count, Total);
            }
            catch (System.Exception)
            {
                return unchecked((int)0x80004005); // E_FAIL
            }
        }
        unsafe internal MAPIProgressManagedStub(object orig)
            : base(orig)
        {
            // Each delegate is stored in vmt before its slot is registered, so the array holds the
            // same instance that the native stub receives.
            vmt[1] = new MAPIProgressProgressDelegate(ProgressStub);
            Module1.DispatchCallbackStub(Stub(), 1, vmt[1]);
            vmt[2] = new MAPIProgressGetFlagsDelegate(GetFlagsStub);
            Module1.DispatchCallbackStub(Stub(), 2, vmt[2]);
            vmt[3] = new MAPIProgressGetMaxDelegate(GetMaxStub);
            Module1.DispatchCallbackStub(Stub(), 3, vmt[3]);
            vmt[4] = new MAPIProgressGetMinDelegate(GetMinStub);
            Module1.DispatchCallbackStub(Stub(), 4, vmt[4]);
            vmt[5] = new MAPIProgressSetLimitsDelegate(SetLimitsStub);
            Module1.DispatchCallbackStub(Stub(), 5, vmt[5]);
        }
    }
}
