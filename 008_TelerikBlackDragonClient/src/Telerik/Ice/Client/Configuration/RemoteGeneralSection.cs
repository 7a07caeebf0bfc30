/*
 * Remote general settings deserialised by Json.NET, with each property mapped to the JSON name
 * held in its constant. Fields absent from the JSON keep their defaults of null, false or zero,
 * and the two read-only properties build their values by plain string concatenation.
 */
using System.ComponentModel.Composition;
using Newtonsoft.Json;

namespace Telerik.Ice.Client.Configuration
{
	public class RemoteGeneralSection : IRemoteGeneralSection
	{
		private const string TapApiAddressePropertyName = "tapApiAddress";
		private const string AccountCodePropertyName = "eqatecProductId";
		private const string MarketPlaceApiPropertyName = "marketplacePluginDirectoryAddress";
		private const string IsOnPremisePropertyName = "isOnPremise";
		private const string MobileTestingPortalAddressPropertyName = "mobileTestingPortalAddressFormat";
		private const string MaxAllowedImageGenerationSizeMBPropertyName = "maxAllowedImageGenerationSizeMB";
		private const string AppFeedbackApiAddressPropertyName = "appFeedbackApiAddress";

		[JsonProperty(TapApiAddressePropertyName)]
		public string TapApiAddress
		{
			get;
			set;
		}

		[JsonProperty(AccountCodePropertyName)]
		public string AnalyticsAccountCode
		{
			get;
			set;
		}

		[JsonProperty(MarketPlaceApiPropertyName)]
		public string PluginMarketPlaceAddress
		{
			get;
			set;
		}

		[JsonProperty(IsOnPremisePropertyName)]
		public bool IsOnPremise
		{
			get;
			set;
		}

		[JsonProperty(MobileTestingPortalAddressPropertyName)]
		public string MobileTestingPortalAddress
		{
			get;
			set;
		}

		[JsonProperty(MaxAllowedImageGenerationSizeMBPropertyName)]
		public int MaxAllowedImageGenerationSizeMB
		{
			get;
			set;
		}

		[JsonProperty(AppFeedbackApiAddressPropertyName)]
		public string AppFeedbackApiAddress
		{
			get;
			set;
		}

		/// <summary>
		/// Appends a format with two placeholders for string.Format: with PluginMarketPlaceAddress
		/// "base" the result is "base/registerdownload/{0}/v/{1}", and a null address leaves only
		/// the suffix.
		/// </summary>
		public string PluginMarketPlaceDownloadRegisterAddressFormat
		{
			get
			{
				return this.PluginMarketPlaceAddress + "/registerdownload/{0}/v/{1}";
			}
		}

		/// <summary>
		/// Joins the two values with no separator, so any slash must already be part of one of
		/// them; a null part contributes nothing.
		/// </summary>
		public string MobileTestingPortalAddressFormat
		{
			get
			{
				return this.TapApiAddress + this.MobileTestingPortalAddress;
			}
		}
	}
}
