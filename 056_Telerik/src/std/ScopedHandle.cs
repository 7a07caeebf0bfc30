/*
 * Native-layout handle struct. Its AssignFrom takes target and source pointers and has an empty
 * body, so it changes nothing.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

namespace std;

[StructLayout(LayoutKind.Sequential)]
[DebugInfoInPDB]
[NativeCppClass]
[MiscellaneousBits(64)]
internal struct ScopedHandle
{
	[SpecialName]
	public static unsafe void AssignFrom(ScopedHandle* target, ScopedHandle* source)
	{
	}
}
