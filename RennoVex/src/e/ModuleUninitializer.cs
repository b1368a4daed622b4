/*
 * Keeps a single stack of EventHandlers and runs them when the application domain unloads or the
 * process exits. The static constructor creates the instance, and its constructor subscribes to
 * both events. AddHandler prepares each delegate and pushes it under a lock. The same lock is held
 * while the handlers run.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Security;
using System.Threading;

namespace e;

internal class ModuleUninitializer : Stack
{
	private static object @lock = new object();

	internal static ModuleUninitializer _ModuleUninitializer;

	[SecuritySafeCritical]
	internal void AddHandler(EventHandler handler)
	{
		bool lockTaken = false;
		try
		{
			Monitor.Enter(@lock, ref lockTaken);
			RuntimeHelpers.PrepareDelegate(handler);
			Push(handler);
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(@lock);
			}
		}
	}

	[SecurityCritical]
	static ModuleUninitializer()
	{
		_ModuleUninitializer = new ModuleUninitializer();
	}

	[SecuritySafeCritical]
	private ModuleUninitializer()
	{
		AppDomain.CurrentDomain.DomainUnload += SingletonDomainUnload;
		AppDomain.CurrentDomain.ProcessExit += SingletonDomainUnload;
	}

	[PrePrepareMethod]
	[SecurityCritical]
	private void SingletonDomainUnload(object source, EventArgs arguments)
	{
		bool lockTaken = false;
		try
		{
			Monitor.Enter(@lock, ref lockTaken);
			// A Stack enumerates from the top, so handlers run in reverse order of registration.
			// They are not removed, so they run on every event raised.
			foreach (EventHandler handler in this)
			{
				handler(source, arguments);
			}
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(@lock);
			}
		}
	}
}
