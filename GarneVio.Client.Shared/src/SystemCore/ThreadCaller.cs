/*
 * Runs a method, picked either by MethodInfo or by name and argument count, on a new thread or on
 * the thread behind an ISynchronizeInvoke, either posted or blocking. Each path wraps the target
 * object, method and arguments in a ThreadMethodCaller and hands its CallMethod as a ThreadStart
 * to a Thread, BeginInvoke or Invoke. Name-based overloads resolve the method through FindMethod,
 * from the public methods or from those matching the given BindingFlags. The name-based
 * SynchronizeGui overloads share one static flag that drops a call while another is in progress,
 * unless the call is forced.
 */
using System;
using System.Linq;
using System.Threading;
using System.Reflection;
using System.ComponentModel;

namespace GarneVio.Client.Shared.SystemCore
{
    /// <summary>
    /// A sealed class with the sole purpose of doing threaded or synchronous calls on
    /// another class from a different thread. 
    /// </summary>
    public sealed class ThreadCaller
    {
        #region private constructor
        /// <summary>
        /// Private so the class cannot be instantiated; every member is static.
        /// </summary>
        private ThreadCaller()
        {
        }
        #endregion

        /// <summary>
        /// Shared by all threads and callers, and set for the duration of a name-based
        /// SynchronizeGui call so that overlapping calls return without running.
        /// </summary>
        private static bool processingGuiUpdate;
        /// <summary>
        /// Prefers the first method with the name and exactly paramCount parameters; otherwise it
        /// returns the last same-named method seen, or null if there is none. With Foo() and
        /// Foo(int), a count of 1 gives Foo(int) and a count of 3 gives whichever Foo comes last in
        /// the array.
        /// </summary>
        private static MethodInfo FindMethod(MethodInfo[] methods, string methodName, int paramCount)
        {
            MethodInfo nameOnly = null;
            foreach (MethodInfo method in methods)
            {
                if (method.Name == methodName)
                {
                    nameOnly = method;
                    if (method.GetParameters().Length == paramCount)
                        return method;
                }
            }
            return nameOnly;
        }
        #region CreateThreadedMethod
        /// <summary>
        /// Returns the thread unstarted and named after the method, so Load gives LoadThread; a
        /// null method throws NullReferenceException at the naming step.
        /// </summary>
        public static Thread CreateThreadedMethod(object caller, MethodInfo method, object[] args)
        {
            ThreadMethodCaller call = new ThreadMethodCaller(caller, method, args);
            Thread thread = new Thread(call.CallMethod);
            thread.Name = method.Name + "Thread";
            return thread;
        }
        public static Thread CreateThreadedMethod(object caller, string methodName, params object[] args)
        {
            // GetMethods() without flags sees only public methods, both instance and static.
            return CreateThreadedMethod(caller, FindMethod(caller.GetType().GetMethods(), methodName, args.Length), args);
        }
        public static Thread CreateThreadedMethod(object caller, BindingFlags bindings, string methodName, params object[] args)
        {
            return CreateThreadedMethod(caller, FindMethod(caller.GetType().GetMethods(bindings), methodName, args.Length), args);
        }
        #endregion CreateThreadedMethod
        #region CallThreadedMethod
        /// <summary>
        /// Fire and forget: the Thread is not returned, so the caller cannot join it.
        /// </summary>
        public static void CallThreadedMethod(object caller, MethodInfo method, object[] args)
        {
            CreateThreadedMethod(caller, method, args).Start();
        }
        public static void CallThreadedMethod(object caller, string methodName, params object[] args)
        {
            CreateThreadedMethod(caller, methodName, args).Start();
        }
        public static void CallThreadedMethod(object caller, BindingFlags bindings, string methodName, params object[] args)
        {
            CreateThreadedMethod(caller, bindings, methodName, args).Start();
        }
        #endregion CallThreadedMethod
        #region PostCall
        /// <summary>
        /// BeginInvoke queues the call on the invoker's thread and returns at once. The null
        /// argument array fits because ThreadStart takes no parameters; the real arguments travel
        /// inside ThreadMethodCaller.
        /// </summary>
        public static IAsyncResult PostCall(ISynchronizeInvoke invoker, object caller, MethodInfo method, object[] args)
        {
            ThreadMethodCaller call = new ThreadMethodCaller(caller, method, args);
            Delegate proc = new ThreadStart(call.CallMethod);
            return invoker.BeginInvoke(proc, null);
        }
        public static IAsyncResult PostCall(ISynchronizeInvoke invoker, object caller, string methodName, params object[] args)
        {
            return PostCall(invoker, caller, FindMethod(caller.GetType().GetMethods(), methodName, args.Length), args);
        }
        public static IAsyncResult PostCall(ISynchronizeInvoke invoker, object caller, BindingFlags bindings, string methodName, params object[] args)
        {
            return PostCall(invoker, caller, FindMethod(caller.GetType().GetMethods(bindings), methodName, args.Length), args);
        }
        #endregion PostCall
        #region Synchronize
        /// <summary>
        /// Invoke blocks the calling thread until the method has run on the invoker's thread.
        /// </summary>
        public static void Synchronize(ISynchronizeInvoke invoker, object caller, MethodInfo method, object[] args)
        {
            ThreadMethodCaller call = new ThreadMethodCaller(caller, method, args);
            invoker.Invoke(new ThreadStart(call.CallMethod), null);
        }
        public static void Synchronize(ISynchronizeInvoke invoker, object caller, string methodName, params object[] args)
        {
            Synchronize(invoker, caller, FindMethod(caller.GetType().GetMethods(), methodName, args.Length), args);
        }
        public static void Synchronize(ISynchronizeInvoke invoker, object caller, BindingFlags bindings, string methodName, params object[] args)
        {
            Synchronize(invoker, caller, FindMethod(caller.GetType().GetMethods(bindings), methodName, args.Length), args);
        }
        #endregion Synchronize

        public static void SynchronizeGui(ISynchronizeInvoke invoker, object caller, string methodName, params object[] args)
        {
            // A call that arrives while another name-based SynchronizeGui is in progress is
            // dropped, not queued.
            if (processingGuiUpdate) return;
            try
            {
                processingGuiUpdate = true;
                SynchronizeGui(invoker, caller, FindMethod(caller.GetType().GetMethods(), methodName, args.Length), args);
            }
            finally
            {
                // The finally clears the flag even if the lookup or the invoked method throws, so
                // later updates are not blocked.
                processingGuiUpdate = false;
            }
        }

        public static void SynchronizeGui(ISynchronizeInvoke invoker, object caller, BindingFlags bindings, string methodName, params object[] args)
        {
            // Same as the forcing overload with forceUpdate set to false.
            SynchronizeGui(invoker, caller, bindings, methodName, false, args);
        }

        public static void SynchronizeGui(ISynchronizeInvoke invoker, object caller, BindingFlags bindings, string methodName, bool forceUpdate, params object[] args)
        {
            // With forceUpdate true the call runs even while the flag is set.
            if (processingGuiUpdate && !forceUpdate) return;
            try
            {
                processingGuiUpdate = true;
                SynchronizeGui(invoker, caller, FindMethod(caller.GetType().GetMethods(bindings), methodName, args.Length), args);
            }
            finally
            {
                processingGuiUpdate = false;
            }
        }

        /// <summary>
        /// Has no flag check, so it behaves like Synchronize; the guard lives only in the
        /// name-based overloads.
        /// </summary>
        public static void SynchronizeGui(ISynchronizeInvoke invoker, object caller, MethodInfo method, object[] args)
        {
            ThreadMethodCaller call = new ThreadMethodCaller(caller, method, args);
            invoker.Invoke(new ThreadStart(call.CallMethod), null);
        }

        #region BindingFlags properties

        /// <summary>
        /// Static methods of any visibility; pass these to the BindingFlags overloads to reach
        /// non-public members.
        /// </summary>
        public static BindingFlags StaticMethodFlags
        {
            get { return BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.InvokeMethod; }
        }

        /// <summary>
        /// Instance counterpart of StaticMethodFlags, also covering both public and non-public
        /// methods.
        /// </summary>
        public static BindingFlags InstanceMethodFlags
        {
            get { return BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.InvokeMethod; }
        }
        #endregion BindingFlags properties
    }
}
