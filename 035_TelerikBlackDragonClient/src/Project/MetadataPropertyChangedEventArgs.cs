/*
 * Extends PropertyChangedEventArgs, so the property name travels in the standard field. It adds
 * the old and new values as strings and the build configuration the change belongs to.
 */
using System.ComponentModel;

namespace Telerik.BlackDragon.Client.Project
{
	public class MetadataPropertyChangedEventArgs : PropertyChangedEventArgs
	{
		private readonly string oldValue;
		private readonly string newValue;
		private readonly string buildConfiguration;

		public string OldValue { get { return this.oldValue; } }
		public string NewValue { get { return this.newValue; } }
		public string BuildConfiguration { get { return this.buildConfiguration; } }

		public MetadataPropertyChangedEventArgs(string propertyName, string oldValue, string newValue, string buildConfiguration) : base(propertyName)
		{
			this.oldValue = oldValue;
			this.newValue = newValue;
			this.buildConfiguration = buildConfiguration;
		}
	}
}
