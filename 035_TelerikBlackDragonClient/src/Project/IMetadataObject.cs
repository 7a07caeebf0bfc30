/*
 * Pairs project metadata with an event that reports a changed metadata property.
 */
using System;

namespace Telerik.BlackDragon.Client.Project
{
	public interface IMetadataObject
	{
		event EventHandler<MetadataPropertyChangedEventArgs> MetadataPropertyChanged;

		IProjectMetadata Metadata { get; }
	}
}
