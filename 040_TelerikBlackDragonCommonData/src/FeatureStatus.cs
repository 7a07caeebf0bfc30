/*
 * Reports whether a feature is available, whether an account upgrade is required, and a status
 * message, serialized as a data contract. Instances come from the shared Available and Disabled
 * values or the three factory methods, all of which set the values through the private
 * constructor. The setters are private, so callers cannot change a status after it is made.
 */
using System.Runtime.Serialization;

namespace Telerik.BlackDragon.Common.Data
{
	[DataContract]
	public class FeatureStatus
	{
		public static readonly FeatureStatus Available = new FeatureStatus(true, false, string.Empty);
		public static readonly FeatureStatus Disabled = new FeatureStatus(false, false, string.Empty);

		public static FeatureStatus GetAvailable(string statusMessage)
		{
			return new FeatureStatus(true, false, statusMessage);
		}

		public static FeatureStatus GetDisabled(string statusMessage)
		{
			return new FeatureStatus(false, false, statusMessage);
		}

		/// <summary>
		/// This is the only factory that sets the upgrade flag, and it also reports the feature as
		/// unavailable.
		/// </summary>
		public static FeatureStatus GetUpgradeRequired(string statusMessage)
		{
			return new FeatureStatus(false, true, statusMessage);
		}

		[DataMember]
		public bool IsAvailable { get; private set; }

		[DataMember]
		public bool IsAccountUpgradeRequired { get; private set; }

		[DataMember]
		public string StatusMessage { get; private set; }

		private FeatureStatus(bool isAvailable, bool accountUpgradeRequired, string statusMessage)
		{
			this.IsAvailable = isAvailable;
			this.IsAccountUpgradeRequired = accountUpgradeRequired;
			this.StatusMessage = statusMessage;
		}

		/// <summary>
		/// Leaves both flags false and the message null, unlike Disabled, whose message is empty.
		/// </summary>
		public FeatureStatus()
		{}
	}
}
