/*
 * Helpers that move data between managed and native memory. marshal_context keeps a cleanup list;
 * on Dispose it disposes each entry that implements IDisposable and ignores the rest.
 * UnicodeStringMarshaler copies a string into unmanaged UTF-16 memory and gives the caller its
 * pointer. NativeBuffer owns a native array. Both free their memory on either Dispose path.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.ExceptionServices;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

namespace msclr.interop;

internal class context_node_base
{
	public static bool _Needs_Context = true;
}

internal class marshal_context : IDisposable
{
	internal readonly LinkedList<object> _clean_up_list = new LinkedList<object>();

	protected unsafe virtual void Dispose(bool disposing)
	{
		if (disposing)
		{
			CleanUp();
		}
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	private void CleanUp()
	{
		LinkedList<object>.Enumerator enumerator = _clean_up_list.GetEnumerator();
		// An empty list returns here. The do-while then handles the element already fetched by
		// this first MoveNext.
		if (!enumerator.MoveNext())
		{
			return;
		}
		do
		{
			if (!(enumerator.Current is IDisposable iDisposable))
			{
				continue;
			}
			iDisposable.Dispose();
		}
		while (enumerator.MoveNext());
	}
}

internal class UnicodeStringMarshaler : context_node_base, IDisposable
{
	private nint _ip;

	public unsafe UnicodeStringMarshaler(char** _to_object, string _from_object)
	{
		nint intPtr = Marshal.StringToHGlobalUni(_from_object);
		_ip = intPtr;
		*_to_object = (char*)_ip;
	}

	private void DestroyString()
	{
		// A zero pointer means nothing was allocated, so there is nothing to free.
		if (_ip != IntPtr.Zero)
		{
			Marshal.FreeHGlobal(_ip);
		}
	}

	[HandleProcessCorruptedStateExceptions]
	protected virtual void Dispose(bool disposing)
	{
		if (disposing)
		{
			if (_ip != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(_ip);
			}
		}
		else
		{
			DestroyString();
		}
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}
}

internal class NativeBuffer : context_node_base, IDisposable
{
	private unsafe sbyte* _ptr;

	private unsafe void ClearHelper()
	{
		Native.DeleteArray(_ptr);
	}

	private unsafe void DestroyHelper()
	{
		Native.DeleteArray(_ptr);
	}

	[HandleProcessCorruptedStateExceptions]
	protected unsafe virtual void Dispose(bool disposing)
	{
		if (disposing)
		{
			ClearHelper();
			return;
		}
		DestroyHelper();
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}
}
