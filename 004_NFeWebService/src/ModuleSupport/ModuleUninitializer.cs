/*
 * Keeps one shared stack of cleanup handlers and runs them when the current application domain
 * unloads or the process exits. The static constructor creates the lock and then the single
 * instance, whose private constructor subscribes SingletonDomainUnload to both AppDomain events.
 * AddHandler pushes under the shared lock, and the unload callback takes the same lock before
 * running every stored handler. A Stack enumerates from the top, so the most recently added
 * handler runs first.
 */
namespace ModuleSupport
{
internal class ModuleUninitializer : System.Collections.Stack
{
    [System.Security.SecuritySafeCritical()]
    internal void AddHandler(System.EventHandler handler)
    {
        bool lockTaken = false;
        System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
            System.Threading.Monitor.Enter(@lock, ref lockTaken);
            // Prepares the delegate ahead of time, while it is being added, so it can be invoked
            // from the constrained region at unload.
            System.Runtime.CompilerServices.RuntimeHelpers.PrepareDelegate(handler);
            this.Push(handler);
        }
        finally
        {
            if (lockTaken)
                System.Threading.Monitor.Exit(@lock);
        }
    }
    private static object @lock;
    [System.Security.SecurityCritical()]
    static ModuleUninitializer()
    {
        // The lock is created before the instance, so AddHandler and the unload callback never
        // find it null.
        @lock = new object();
        _ModuleUninitializer = new ModuleUninitializer();

    }
    [System.Security.SecuritySafeCritical()]
    private ModuleUninitializer()
    {
        var handler = new System.EventHandler(this.SingletonDomainUnload);
        System.AppDomain.CurrentDomain.DomainUnload += handler;
        System.AppDomain.CurrentDomain.ProcessExit += handler;
    }

    internal static ModuleUninitializer _ModuleUninitializer;

    [System.Security.SecurityCritical()]
    [System.Runtime.ConstrainedExecution.PrePrepareMethod()]
    private void SingletonDomainUnload(object source, System.EventArgs arguments)
    {
        bool lockTaken = false;
        System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
            System.Threading.Monitor.Enter(@lock, ref lockTaken);
            foreach (System.EventHandler handler in this)
                handler(source, arguments);
        }
        finally
        {
            if (lockTaken) System.Threading.Monitor.Exit(@lock);
        }
    }
}
}
