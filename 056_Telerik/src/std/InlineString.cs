/*
 * Works on a 28-byte native string layout through raw offsets. Size is at byte 16 and capacity at
 * byte 20. A capacity of 7 or less keeps the text inline. A larger capacity means the first
 * pointer-sized field holds a heap buffer. CopyConstruct resets the target to empty and then
 * copies the whole source. Release frees any heap buffer and resets to empty.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

namespace std;

[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 28)]
[NativeCppClass]
[DebugInfoInPDB]
[MiscellaneousBits(64)]
internal struct InlineString
{
	private const int SizeOffset = 16;
	private const int CapacityOffset = 20;
	private const int InlineCapacity = 7;

	[SpecialName]
	public static unsafe void CopyConstruct(InlineString* target, InlineString* source)
	{
		byte* raw = (byte*)target;
		*(int*)(raw + CapacityOffset) = InlineCapacity;
		*(int*)(raw + SizeOffset) = 0;
		*(short*)raw = 0;
		Native.AssignString(target, source, 0u, uint.MaxValue);
	}

	[SpecialName]
	public static unsafe void Release(InlineString* target)
	{
		byte* raw = (byte*)target;
		// Example: capacity 7 frees nothing, and capacity 15 deletes the heap buffer.
		if (8u <= *(uint*)(raw + CapacityOffset))
		{
			Native.Delete(*(void**)raw);
		}
		*(int*)(raw + CapacityOffset) = InlineCapacity;
		*(int*)(raw + SizeOffset) = 0;
		*(short*)raw = 0;
	}
}
