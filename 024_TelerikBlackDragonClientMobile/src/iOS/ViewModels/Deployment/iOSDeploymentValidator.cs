/*
 * Decides whether an iOS build can be signed and deployed, returning the first failing result or
 * DeviceDeploymentValidationResult.Successful. Device validation checks the framework version
 * against the device OS, then the signing profile, then whether the profile includes the device.
 * The signing profile check validates the provision before the certificate. Initialize supplies
 * the framework version that the device check uses.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.ComponentModel.Composition;
using System.Linq;
using Telerik.BlackDragon.Common.Extensions;
using System.Text.RegularExpressions;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Client.Mobile.Deployment;
using Telerik.BlackDragon.Client.Mobile.Extensions;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.Mobile.iOS.Properties;

namespace Telerik.BlackDragon.Client.Mobile.iOS.ViewModels.Deployment
{
	[PartCreationPolicy(CreationPolicy.NonShared)]
	[Export]
	public class iOSDeploymentValidator
	{
		/// <summary>
		/// Framework versions at or above 2.3 need a device version of at least 5.0.
		/// </summary>
		private static readonly Version cordova23 = new Version(2, 3);
		private static readonly Version iOS5 = new Version(5, 0);

		private Version frameworkVersion;

		[Import]
		public ICryptographicIdentityStoreService CryptographicIdentityStoreService { get; set; }

		public void Initialize(Version frameworkVersion)
		{
			this.frameworkVersion = frameworkVersion;
		}

		public DeviceDeploymentValidationResult ValidateDeploymentOnDevice(Provision provision, X509Certificate2 certificate, IMobileDevice device, string appIdentifier)
		{
			var frameworkIsSupportedForDevice = IsFrameworkSupportedForDevice(this.frameworkVersion, device.Version);
			if (!frameworkIsSupportedForDevice.IsSuccessful)
			{
				return frameworkIsSupportedForDevice;
			}

			var codeSigningProfileIsValid = ValidateCodeSigningProfile(provision, certificate, appIdentifier);
			if (!codeSigningProfileIsValid.IsSuccessful)
			{
				return codeSigningProfileIsValid;
			}

			return IsProvisionSupportDevice(device, provision);
		}

		public DeviceDeploymentValidationResult ValidateCodeSigningProfile(Provision provision, X509Certificate2 certificate, string appIdentifier)
		{
			var provisionIsValid = ValidateProvision(provision, appIdentifier);
			if (!provisionIsValid.IsSuccessful)
			{
				return provisionIsValid;
			}

			return ValidateCertificate(certificate);
		}

		internal static DeviceDeploymentValidationResult IsProvisionSupportDevice(IMobileDevice device, Provision provision)
		{
			// Enterprise profiles skip the device list, while any other type must list the
			// device's Identifier in ProvisionedDevices.
			if (provision.ProvisionType != ProvisionType.Enterprise
				&& !provision.ProvisionedDevices.Any(d => d.Equals(device.Identifier)))
			{
				return new DeviceDeploymentValidationResult(Resources.DeviceNotIncludedInProvision);
			}

			return DeviceDeploymentValidationResult.Successful;
		}

		internal static DeviceDeploymentValidationResult IsFrameworkSupportedForDevice(Version frameworkVersion, Version deviceVersion)
		{
			// With framework 3.0 and device 4.3 the check fails. With device 5.0 it passes because
			// the comparison is strict, and with framework 2.2 any device passes.
			if (frameworkVersion >= cordova23 && deviceVersion < iOS5)
			{
				return new DeviceDeploymentValidationResult(Resources.CordovaRequiresHigherOSVersion);
			}

			return DeviceDeploymentValidationResult.Successful;
		}

		internal DeviceDeploymentValidationResult ValidateProvision(Provision provision, string appIdentifier)
		{
			if (provision == null)
			{
				return new DeviceDeploymentValidationResult(Resources.MissingProvisionMessage);
			}

			// A profile that expires exactly now already counts as expired because of the <=
			// comparison.
			if (provision.ExpirationDate <= DateTime.UtcNow)
			{
				return new DeviceDeploymentValidationResult(Resources.ExpiredProvisionMessage);
			}

			// A profile identifier of exactly "*" accepts every app identifier without building a
			// pattern.
			if (!"*".Equals(provision.ApplicationIdentifier))
			{
				string pattern = GetRegexPattern(provision.ApplicationIdentifier);
				if (!Regex.IsMatch(appIdentifier, pattern))
				{
					// A separate result type rather than a message lets callers tell an identifier
					// mismatch apart from other failures.
					return new AppIdentifierMismatchResult();
				}
			}

			return DeviceDeploymentValidationResult.Successful;
		}

		internal DeviceDeploymentValidationResult ValidateCertificate(X509Certificate2 certificate)
		{
			var cryptographicIdentities = CryptographicIdentityStoreService.Identities;

			if (certificate == null)
			{
				return new DeviceDeploymentValidationResult(Resources.MissingCertificateMessage);
			}

			// The certificate must equal one held in the identity store, so a certificate that is
			// valid but absent from the store fails the same way as a missing one.
			if (!cryptographicIdentities.Any(c => c.Certificate.Equals(certificate)))
			{
				return new DeviceDeploymentValidationResult(Resources.MissingCertificateMessage);
			}

			// Checked against the local clock, and one that expires exactly now fails.
			if (certificate.NotAfter <= DateTime.Now)
			{
				return new DeviceDeploymentValidationResult(Resources.ExpiredCertificateMessage);
			}

			return DeviceDeploymentValidationResult.Successful;
		}

		private static string GetRegexPattern(string appIdentifier)
		{
			// The placeholder holds no characters that Regex.Escape changes, so it survives
			// escaping and then becomes ".*". For example, "com.acme.*" becomes "com\.acme\..*".
			var escapedAppIdentifier = Regex.Escape(appIdentifier.Replace("*", "<!StarPlaceholder!>")).Replace("<!StarPlaceholder!>", ".*");

			// The anchors force a whole-string match, so "^com\.acme\..*$" accepts "com.acme.app"
			// and "com.acme." but rejects "com.acmeXapp".
			return "^" + escapedAppIdentifier + "$";
		}
	}
}
