/*
 * Event data pairing a unique id with the exception reported for an initialization fault; both are
 * read-only after construction.
 */
using System;

namespace Telerik.Windows.Controls.Map
{
	public class InitializationFaultEventArgs : EventArgs
{
	public string UniqueId { get; private set; }

	public Exception Error { get; private set; }

	public InitializationFaultEventArgs(string uniqueId, Exception error)
	{
		UniqueId = uniqueId;
		Error = error;
	}
}
}
