// Stand-in for the V8 engine (namespace v8): isolates, their lockers and contexts, with script runs handed on to
// Jint. The native structs hold GCHandles to the managed state, so the mixed assembly's pointers keep working.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using Jint;
using Jint.Native;
using Jint.Native.Function;
using Jint.Runtime;
using Jint.Runtime.Interop;

namespace v8
{
	/// <summary>
	/// The managed side of an isolate: its lock and the flag TerminateExecution raises, which every context of
	/// the isolate checks as a Jint constraint.
	/// </summary>
	internal sealed class IsolateState : Constraint
	{
		internal readonly object Lock = new object();
		internal volatile bool Terminating;

		public override void Check()
		{
			if (this.Terminating)
				throw new ExecutionCanceledException();
		}

		public override void Reset()
		{
			this.Terminating = false;
		}

		internal static unsafe T Of<T>(IntPtr handle) where T : class
		{
			return (T)GCHandle.FromIntPtr(handle).Target;
		}
	}

	public unsafe struct Isolate
	{
		internal IntPtr state;

		public static Isolate* New()
		{
			Isolate* isolate = (Isolate*)Native.New((uint)sizeof(Isolate));
			isolate->state = GCHandle.ToIntPtr(GCHandle.Alloc(new IsolateState()));
			return isolate;
		}

		public static void Dispose(Isolate* isolate)
		{
			GCHandle.FromIntPtr(isolate->state).Free();
			Native.Delete(isolate);
		}
	}

	public static unsafe class V8
	{
		/// <summary>
		/// Runs a garbage collection; a managed engine has no heap of its own, so one pass finishes the work.
		/// </summary>
		public static bool IdleNotification(int hint)
		{
			GC.Collect();
			return true;
		}

		public static void TerminateExecution(Isolate* isolate)
		{
			IsolateState.Of<IsolateState>(isolate->state).Terminating = true;
		}

		/// <summary>
		/// Jint keeps no per-thread current isolate; the Locker already gives one thread the isolate at a time.
		/// </summary>
		public static void Enter(Isolate* isolate)
		{
		}

		public static void Exit(Isolate* isolate)
		{
		}
	}

	/// <summary>
	/// Holds the isolate's lock from Construct to Destruct (on the same thread).
	/// </summary>
	public unsafe struct Locker
	{
		internal IntPtr isolate;

		public static Locker* Construct(Locker* locker, Isolate* isolate)
		{
			locker->isolate = isolate->state;
			Monitor.Enter(IsolateState.Of<IsolateState>(locker->isolate).Lock);
			return locker;
		}

		public static void Destruct(Locker* locker)
		{
			Monitor.Exit(IsolateState.Of<IsolateState>(locker->isolate).Lock);
		}
	}

	public struct HandleScope
	{
	}

	/// <summary>
	/// The native side of a managed callback.
	/// </summary>
	public struct NativeCallback
	{
	}

	public struct Object
	{
	}

	public struct Persistent<T> where T : unmanaged
	{
	}

	/// <summary>
	/// A context is one Jint engine (its own global object). Scripts, globals and their values go through the
	/// context the current thread has entered.
	/// </summary>
	public unsafe struct Context
	{
		internal IntPtr engine;

		[ThreadStatic]
		private static Stack<Engine> entered;

		public static Context* New(Isolate* isolate)
		{
			IsolateState state = IsolateState.Of<IsolateState>(isolate->state);
			Context* context = (Context*)Native.New((uint)sizeof(Context));
			context->engine = GCHandle.ToIntPtr(GCHandle.Alloc(new Engine(options => options.Constraint(state).CatchClrExceptions())));
			return context;
		}

		public static void Dispose(Context* context)
		{
			GCHandle handle = GCHandle.FromIntPtr(context->engine);
			((Engine)handle.Target).Dispose();
			handle.Free();
			Native.Delete(context);
		}

		public static void Enter(Context context)
		{
			(entered ?? (entered = new Stack<Engine>())).Push(IsolateState.Of<Engine>(context.engine));
		}

		public static void Exit(Context context)
		{
			entered.Pop();
		}

		/// <summary>
		/// Compiles and runs the source; returns its completion value as a .NET value, or sets the complaint when
		/// the script fails to compile, throws or is terminated.
		/// </summary>
		public static object Run(string source, string resourceName, out string complaint)
		{
			complaint = null;
			try
			{
				return ToManaged(entered.Peek().Evaluate(source, resourceName), new Dictionary<JsValue, object>());
			}
			catch (JintException e)
			{
				complaint = e.Message;
				return null;
			}
		}

		public static void SetGlobal(string name, object value)
		{
			entered.Peek().SetValue(name, value);
		}

		public static object GetGlobal(string name)
		{
			return ToManaged(entered.Peek().GetValue(name), new Dictionary<JsValue, object>());
		}

		/// <summary>
		/// Objects become Dictionary&lt;string, object&gt; and arrays object[], each converted once so that cycles
		/// point back at the same instance; other values take Jint's own conversion.
		/// </summary>
		private static object ToManaged(JsValue value, Dictionary<JsValue, object> converted)
		{
			object result;
			if (converted.TryGetValue(value, out result))
				return result;
			if (value is JsArray array)
			{
				var items = new object[array.Length];
				converted[value] = items;
				for (uint i = 0; i < array.Length; i++)
					items[i] = ToManaged(array[i], converted);
				return items;
			}
			if (value.IsObject() && !(value is Function) && !(value is IObjectWrapper) && !value.IsDate() && !value.IsRegExp())
			{
				var properties = new Dictionary<string, object>();
				converted[value] = properties;
				foreach (var property in value.AsObject().GetOwnProperties())
				{
					if (property.Key.IsString() && property.Value.Enumerable)
						properties[property.Key.AsString()] = ToManaged(value.AsObject().Get(property.Key), converted);
				}
				return properties;
			}
			return value.ToObject();
		}
	}
}
