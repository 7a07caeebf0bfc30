/*
 * Native-layout handle struct. Its AssignFrom takes target and source pointers and has an empty
 * body, so it changes nothing.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

namespace std;

[StructLayout(LayoutKind.Sequential)]
[NativeCppClass]
[DebugInfoInPDB]
[MiscellaneousBits(64)]
internal struct ReferenceHandle
{
	[SpecialName]
	public static unsafe void AssignFrom(ReferenceHandle* target, ReferenceHandle* source)
	{
	}
}
