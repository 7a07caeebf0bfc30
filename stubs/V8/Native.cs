// Stand-in for the C++ runtime functions the mixed assembly called as globals (operator new/delete/delete[] and
// std::wstring::assign): native memory comes from the process heap through Marshal.
using System.Runtime.InteropServices;

public static unsafe class Native
{
	/// <summary>
	/// operator new: raw native memory of the given size.
	/// </summary>
	public static void* New(uint size)
	{
		return (void*)Marshal.AllocHGlobal((int)size);
	}

	/// <summary>
	/// operator delete.
	/// </summary>
	public static void Delete(void* pointer)
	{
		if (pointer != null)
			Marshal.FreeHGlobal((System.IntPtr)pointer);
	}

	/// <summary>
	/// operator delete[].
	/// </summary>
	public static void DeleteArray(void* pointer)
	{
		Delete(pointer);
	}

	/// <summary>
	/// std::wstring::assign(source, offset, count) on the 32-bit layout: text (or a pointer to it) at 0, size at
	/// 16, capacity at 20; up to 7 characters stay inline.
	/// </summary>
	public static void AssignString(void* target, void* source, uint offset, uint count)
	{
		byte* to = (byte*)target, from = (byte*)source;
		uint size = *(uint*)(from + 16);
		if (offset > size)
			throw new System.ArgumentOutOfRangeException("offset");
		if (count > size - offset)
			count = size - offset;
		char* text = (8u <= *(uint*)(from + 20) ? *(char**)from : (char*)from) + offset;
		string copy = new string(text, 0, (int)count);
		if (8u <= *(uint*)(to + 20))
			Delete(*(void**)to);
		char* buffer = (char*)to;
		if (count > 7u)
		{
			buffer = (char*)New((count + 1) * 2);
			*(char**)to = buffer;
		}
		for (int i = 0; i < copy.Length; i++)
			buffer[i] = copy[i];
		buffer[count] = '\0';
		*(uint*)(to + 16) = count;
		*(uint*)(to + 20) = count > 7u ? count : 7u;
	}
}

namespace std
{
	/// <summary>
	/// std::vector of native pointers (the context's externals).
	/// </summary>
	public struct PointerVector
	{
	}
}

namespace Telerik.Javascript.Dirty.v8
{
	/// <summary>
	/// The native "process" object a context gives its scripts.
	/// </summary>
	public struct NativeProcess
	{
	}
}
