/*
 * Carries the previous and new identifier of a metadata object, both set once in the constructor.
 */
using System;

namespace Telerik.BlackDragon.Client.Project
{
	public class MetadataIdentifierChangedEventArgs : EventArgs
	{
		public string OldIdentifier { get; private set; }
		public string NewIdentifier { get; private set; }

		public MetadataIdentifierChangedEventArgs(string oldIdentifier, string newIdentifier)
		{
			this.OldIdentifier = oldIdentifier;
			this.NewIdentifier = newIdentifier;
		}
	}
}
