/*
 * Hosts a V8 isolate and one context, and moves values between .NET and script through globals.
 * Each public operation brackets its native work with Enter and Exit. Enter takes a native Locker,
 * enters the isolate and the context, and records this object as the thread's current context.
 * Exit undoes those steps. Native modules are kept twice: as a ModuleWrapper in nativesBindings
 * and as script text in natives.
 */
using System;
using System.Security;
using System.Reflection;
using System.Resources;
using System.Collections.Generic;

using Telerik.Javascript.Dirty.v8;

using v8;

using System.IO;

namespace Telerik.Javascript
{
	/// <summary>
	/// Name is the key in both natives and nativesBindings, and Javascript is the source text that
	/// RegisterModule stores.
	/// </summary>
	public interface INativeModule
	{
		String Name
		{
			get;
		}

		String Javascript 
		{
			get;
		}
	}

	/// <summary>
	/// Exposed to scripts as the global console. Both log and error only wrap the text in
	/// MessageEventArgs and raise MessageLogged.
	/// </summary>
	public class SystemConsole
	{
		/// <summary>
		/// This event is raised when the message has been logged
		/// </summary>
		public event EventHandler<MessageEventArgs> MessageLogged;

		/// <summary>
		/// Sends message to the console
		/// </summary>
		/// <param name="e">message event arguments</param>
		protected void OnMessageLogged(MessageEventArgs e)
		{
			// Copying the event to a local first means an unsubscribe on another thread cannot
			// null it between the check and the call.
			EventHandler<MessageEventArgs> handler = this.MessageLogged;
			if (handler != null)
				handler(this, e);
		}

		public void log(String message)
		{
			var args = new MessageEventArgs(message);
			OnMessageLogged(args);
		}

		public void error(String message)
		{
			var args = new MessageEventArgs(message);
			OnMessageLogged(args);
		}
	}

	public partial class JavascriptContext : IDisposable
	{
		internal String uniqueId;

		protected unsafe Isolate* isolate;
		protected unsafe NativeProcess* process;

		protected unsafe v8.Context* mContext;
		protected unsafe HandleScope* mScope;
		protected unsafe std.PointerVector* mExternals;
		protected Dictionary<String, String> natives;
		protected Dictionary<String, ModuleWrapper> nativesBindings;

		/// <summary>
		/// Creates the isolate and its context and gives scripts the system console as "console".
		/// </summary>
		public unsafe JavascriptContext()
		{
			// The isolate must exist before a context can be created in it, and SetParameter comes
			// last because it enters both.
			isolate = Isolate.New();
			mContext = v8.Context.New(isolate);
			natives = new Dictionary<String, String>();
			nativesBindings = new Dictionary<String, ModuleWrapper>();
			systemConsole = new Telerik.Javascript.SystemConsole();
			SetParameter("console", systemConsole);
		}

		public void SetParameter(String iName, object iObject)
		{
			SetParameter(iName, iObject, SetParameterOptions.None);
		}

		public unsafe void SetParameter(String iName, object iObject, SetParameterOptions options)
		{
			Locker* locker = Enter();
			try
			{
				// Runs inside try/finally so the locker, the isolate and the thread's current
				// context are restored even if SetGlobal throws.
				Context.SetGlobal(iName, iObject);
			}
			finally
			{
				Exit(locker);
			}
		}

		/// <summary>
		/// Reads a global: objects come back as IDictionary&lt;String, Object&gt;, arrays as Object[].
		/// </summary>
		public unsafe object GetParameter(String iName)
		{
			Locker* locker = Enter();
			try
			{
				return Context.GetGlobal(iName);
			}
			finally
			{
				Exit(locker);
			}
		}

		/// <summary>
		/// Runs the script and returns its completion value; a compile or run error throws JavascriptException.
		/// </summary>
		public unsafe object Run(String iScript)
		{
			Locker* locker = Enter();
			try
			{
				String complaint;
				object result = Context.Run(iScript, "V8.NET", out complaint);
				if (complaint != null)
				{
					// fixed pins the string so its characters can go to the char* constructor,
					// which copies them into the exception message.
					fixed (char* text = complaint)
						throw new JavascriptException(text);
				}
				return result;
			}
			finally
			{
				Exit(locker);
			}
		}

		protected virtual void RegisterModule(String name, String javascript)
		{
			natives[name] = javascript;
		}

		protected unsafe virtual void DisposeCore()
		{
			// mContext acts as the disposed flag: the first call disposes the context before its
			// isolate and nulls both, and later calls return at once.
			if (mContext == null)
				return;
			v8.Context.Dispose(mContext);
			Isolate.Dispose(isolate);
			mContext = null;
			isolate = null;
			nativesBindings.Clear();
		}

		/// <summary>
		/// ThreadStatic, so each thread sees the context it most recently entered. Enter saves the
		/// previous value in oldContext and Exit restores it.
		/// </summary>
		[ThreadStatic]
		protected static JavascriptContext sCurrentContext = null;
		protected JavascriptContext oldContext;
		private Telerik.Javascript.SystemConsole systemConsole;

		public virtual void RegisterNativeModule(INativeModule nativeModule)
		{
			// Registering a name again replaces both the wrapper and the script text.
			nativesBindings[nativeModule.Name] = new ModuleWrapper(nativeModule, this);
			RegisterModule(nativeModule.Name, nativeModule.Javascript);
		}

		public static void Collect()
		{
			// Calls IdleNotification with 1000 until it returns true; the call itself is the loop
			// step.
			while (!V8.IdleNotification(1000))
			{
			}
		}

		public unsafe void TerminateExecution()
		{
			V8.TerminateExecution(isolate);
		}

		public String GetNativeModuleContent(String moduleName)
		{
			var assembly = Assembly.GetExecutingAssembly();
			// If no resource has this name the stream is null, and the StreamReader constructor
			// throws.
			var stream = assembly.GetManifestResourceStream(moduleName);
			StreamReader reader = new StreamReader(stream);
			return reader.ReadToEnd();
		}

		public SystemConsole SystemConsole
		{
			get
			{
				return systemConsole;
			}
		}

		internal static JavascriptContext GetCurrent()
		{
			return JavascriptContext.sCurrentContext;
		}
		
		/// <summary>
		/// If Locker construction throws, the raw memory is freed and the exception rethrown. A
		/// failed allocation yields a null locker, which Exit skips.
		/// </summary>
		internal unsafe Locker* Enter()
		{
			Locker* result;
			Locker* newLocker = (Locker*)Native.New((uint)sizeof(Locker));
			try
			{
				result = newLocker == null ? null : Locker.Construct(newLocker, isolate);
			}
			catch
			{
				if (newLocker != null)
					Native.Delete(newLocker);

				throw;
			}

			V8.Enter(isolate);

			oldContext = JavascriptContext.sCurrentContext;
			JavascriptContext.sCurrentContext = this;

			Context.Enter(*mContext);
			
			return result;
		}

		internal unsafe void Exit(Locker* locker)
		{
			// Undoes Enter in reverse order: leaves the context, restores the previous current
			// context, exits the isolate, then destructs and frees the locker.
			Context.Exit(*mContext);

			JavascriptContext.sCurrentContext = oldContext;

			V8.Exit(isolate);

			if (locker != null)
			{
				Locker.Destruct(locker);

				Native.Delete(locker);
			}
		}

		protected virtual void Dispose(bool disposing)
		{
			// With disposing false, nothing is released.
			if (disposing)
			{
				DisposeCore();
			}
		}

		/// <summary>
		/// Performs application-defined tasks associated with freeing, 
		/// releasing, or resetting unmanaged resources.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
