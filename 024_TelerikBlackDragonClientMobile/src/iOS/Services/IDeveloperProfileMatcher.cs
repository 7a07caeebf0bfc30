/*
 * Contract for finding developer profiles for an application identifier, either every match or one
 * best match chosen using connected devices and a provision filter.
 */
using System;
using System.Collections.Generic;

namespace Telerik.BlackDragon.Client.Mobile.iOS.Services
{
    public interface IDeveloperProfileMatcher
    {
        DeveloperProfile GetBestMatchedDeveloperProfile(string applicationIdentifier, IEnumerable<IMobileDevice> connectedDevices, Func<Provision, bool> provisionsFilter);

        IEnumerable<DeveloperProfile> Match(string appIdentifier);
    }
}
