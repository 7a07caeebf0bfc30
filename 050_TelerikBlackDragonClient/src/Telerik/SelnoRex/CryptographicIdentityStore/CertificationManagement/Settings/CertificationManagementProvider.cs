/*
 * Supplies two settings page descriptors for managing cryptographic identities, one for iOS and
 * one for Android, under an identifiable export. Each descriptor holds a delegate rather than a
 * view, so a page is built from its export factory only when that delegate is invoked.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Composition;
using Telerik.BlackDragon.Client.UI.Settings;
using Telerik.SelnoRex.CryptographicIdentityStore.CertificationManagement.Views;

namespace Telerik.SelnoRex.CryptographicIdentityStore.CertificationManagement.Settings
{
  [IdentifiableExport(typeof(ISettingDescriptorsProvider), Identifier = "CertificationManagementProvider")]
  public class CertificationManagementProvider : ISettingDescriptorsProvider
  {
    [Import]
    public ExportFactory<iOSCertificationManagementView> iOSCertificationManagementViewFactory { get; set; }

    [Import]
    public ExportFactory<AndroidCertificationManagementView> AndroidCertificationManagementViewFactory { get; set; }

    /// <summary>
    /// As an iterator this runs anew on each enumeration, so enumerating twice yields two sets of
    /// new descriptor objects.
    /// </summary>
    public IEnumerable<IConfigurationPageDescriptor> GetPageDescriptors()
    {
      yield return new ConfigurationPageDescriptor(() => this.CreateiOSCertificationManagementView())
      {
        PageKey = "IOS_CERTIFICATION_MANAGEMENT",
        PageName = "Cryptographic Identities",
        Category = "Mobile",
        ParentPageKey = "IOS_PROPERTIES",
        PagePriority = 800,
        IsDefault = true
      };

      // Same name, category and priority as the iOS page; only the key and the parent page differ,
      // which place it under the Android properties.
      yield return new ConfigurationPageDescriptor(() => this.CreateAndroidCertificationManagementView())
      {
        PageKey = "ANDROID_CERTIFICATION_MANAGEMENT",
        PageName = "Cryptographic Identities",
        Category = "Mobile",
        ParentPageKey = "ANDROID_PROPERTIES",
        PagePriority = 800,
        IsDefault = true
      };
    }

    private IConfigurationPage CreateiOSCertificationManagementView()
    {
      // Each call asks the factory for a new export, so every invocation of the descriptor's
      // delegate yields its own view instance.
      return iOSCertificationManagementViewFactory.CreateExport().Value;
    }

    private IConfigurationPage CreateAndroidCertificationManagementView()
    {
      return AndroidCertificationManagementViewFactory.CreateExport().Value;
    }
  }
}
