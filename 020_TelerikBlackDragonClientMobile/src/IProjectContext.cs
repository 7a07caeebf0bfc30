/*
 * Disposable context around a mobile project: a target framework version with a change event,
 * per-platform target SDK versions read through a try-pattern and set directly, and event
 * subscriptions handed over to the context.
 */
using System;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Mobile
{
    public interface IProjectContext : IDisposable
    {
        event EventHandler TargetFrameworkVersionChanged;

        Version TargetFrameworkVersion { get; set; }

        IWelmelinProject Project { get; }

        bool TryGetTargetSdkVersion(DevicePlatform targetPlatform, out Version targetVersion);

        void SetTargetSdkVersion(DevicePlatform targetPlatform, Version targetVersion);

        void AddEventSubscription(IDisposable eventSubscription);
    }
}
