/*
 * Keeps one stack of released objects per runtime type. CreateObject pops a released instance when
 * one exists and otherwise constructs a new one. One static lock, shared by every ObjectPool
 * instance, serializes both calls.
 */
using System;
using System.Collections.Generic;
using Telerik.Windows.Documents.Code.Utilities;

namespace Telerik.Windows.Controls.CodeEditor.UI
{
	public class ObjectPool
	{
		private static readonly object lockObject = new object();

		private Dictionary<Type, Stack<object>> typeToPool;

		public ObjectPool()
		{
			this.typeToPool = new Dictionary<Type, Stack<object>>();
		}

		/// <summary>
		/// Reused objects come back as they were released; resetting them is left to the caller.
		/// </summary>
		public T CreateObject<T>()
			where T : new()
		{
			lock (lockObject)
			{
				var type = typeof(T);

				Stack<object> pool = null;

				if (this.typeToPool.TryGetValue(type, out pool))
				{
					if (pool.Count > 0)
					{
						return (T)pool.Pop();
					}
				}

				return (T)Activator.CreateInstance(type);
			}
		}

		public void ReleaseObject(object obj)
		{
			lock (lockObject)
			{
				Stack<object> pool = null;

				// Keyed by the runtime type, so an object is only handed out again by CreateObject
				// of that exact type.
				Type type = obj.GetType();

				if (!this.typeToPool.TryGetValue(type, out pool))
				{
					pool = new Stack<object>();
					this.typeToPool[type] = pool;
				}

				pool.Push(obj);
			}
		}
	}
}
