/*
 * Extends IIdentifiable with a flag telling whether a wizard page is the default one.
 */
using Telerik.BlackDragon.Client.ComponentModel;

namespace Telerik.BlackDragon.Client.UI.Wizard
{
    public interface IWizardPageMetadata : IIdentifiable
    {
        bool IsDefault { get; }
    }
}
