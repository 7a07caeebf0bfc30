/*
 * Holds a metadata type and a settable identifier, with an event that reports identifier changes.
 */
using Telerik.BlackDragon.Common.IO;
using System;

namespace Telerik.BlackDragon.Client.Project
{
	public interface IProjectItemMetadata
	{
		event EventHandler<MetadataIdentifierChangedEventArgs> IdentifierChanged;

		string Type { get; }
		string Identifier { get; set; }
	}
}
