/*
 * Exposes one cloud code log entry's request date, event type, result type and console output as
 * read-only properties that forward to the wrapped SDK object. Unlike the other descriptors, it
 * sets no Display attributes. CreateFrom wraps a sequence of entries lazily through Select.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Everlive.Sdk.Core.Model.System.Metadata;

namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Descriptors
{
	public class CloudCodeLogDescriptor
	{
		readonly CloudCodeLog cloudCodeLog;

		public DateTime RequestDate
		{
			get
			{
				return cloudCodeLog.RequestDate;
			}
		}

		public EventType EventType
		{
			get
			{
				return cloudCodeLog.EventType;
			}
		}

		public ResultType ResultType
		{
			get
			{
				return cloudCodeLog.ResultType;
			}
		}

		public string ConsoleOutput
		{
			get
			{
				return cloudCodeLog.ConsoleOutput;
			}
		}

		public CloudCodeLogDescriptor(CloudCodeLog cloudCodeLog)
		{
			this.cloudCodeLog = cloudCodeLog;
		}

		public static IEnumerable<CloudCodeLogDescriptor> CreateFrom(IEnumerable<CloudCodeLog> cloudCodeLogs)
		{
			return cloudCodeLogs.Select(cloudCodeLog => new CloudCodeLogDescriptor(cloudCodeLog));
		}
	}
}
