/*
 * Wraps SDK application metadata in a read-only view whose Display attributes give labels and the
 * order Name, Title, API Key. Each property reads the wrapped object on every access, so values
 * are never copied.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Telerik.Everlive.Sdk.Core.Model.System.Metadata;

namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Descriptors
{
	public class ApplicationDescriptor
	{
		readonly Application applicationMetadata;

		[Display(Name = "Name", Order = 1)]
		public string Name
		{
			get
			{
				return applicationMetadata.Name;
			}
		}

		[Display(Name = "Title", Order = 2)]
		public string Title
		{
			get
			{
				return applicationMetadata.Title;
			}
		}

		[Display(Name = "API Key", Order = 3)]
		public string ApiKey
		{
			get
			{
				return applicationMetadata.APIKey;
			}
		}

		public ApplicationDescriptor(Application applicationMetadata)
		{
			this.applicationMetadata = applicationMetadata;
		}

		public static IEnumerable<ApplicationDescriptor> CreateFrom(IEnumerable<Application> applicationCollection)
		{
			// Select defers the work: a null source throws immediately, but each wrapper is
			// created only when the sequence is enumerated, and again on each enumeration.
			return applicationCollection.Select(applicationMetadata => new ApplicationDescriptor(applicationMetadata));
		}
	}
}
