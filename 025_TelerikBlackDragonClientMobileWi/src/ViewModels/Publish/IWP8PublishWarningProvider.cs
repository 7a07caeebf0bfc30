/*
 * Declares one method that returns warning view models for a page named by a string.
 */
using System.Collections.Generic;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.BuildWizard;

namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone.ViewModels.Publish
{
    public interface IWP8PublishWarningProvider
    {
        IEnumerable<WarningViewModel> GetWarnings( string page );
    }
}
