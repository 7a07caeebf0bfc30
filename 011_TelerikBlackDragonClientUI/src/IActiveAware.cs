/*
 * Contract for an object with a settable active flag that reports changes through IsActiveChanged.
 */
namespace Telerik.BlackDragon.Client.UI
{
    using System;

    public interface IActiveAware
    {
        bool IsActive { get; set; }

        event EventHandler IsActiveChanged;
    }
}
