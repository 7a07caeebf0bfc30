using System;

using v8;

namespace Telerik.Javascript
{
	/// <summary>
	/// This is a flags enum, so options can be combined with bitwise OR. None adds no checks.
	/// </summary>
	[Flags]
	public enum SetParameterOptions
	{
		/// <summary>
		/// No options. This is the default for SetParameter.
		/// </summary>
		None = 0,
		/// <summary>
		/// Specifies that SetParameter should throw an exception if called with an 
		/// object containing properties that the global object does not contain properties for.
		/// </summary>
		RejectUnknownProperties = 1
	}

	public class Callback
	{
		private unsafe Persistent<v8.Object>* exportObj;
		private unsafe NativeCallback* nativeCallback;
		private JavascriptContext context;
	}
}
