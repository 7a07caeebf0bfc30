/*
 * Defers callbacks until the settings type they wait for is registered and that type's scope has
 * been synchronized. A subscription whose conditions already hold runs at once; otherwise it is
 * queued. OnSettingsTypeRegistered and OnSettingsSynchronized only record state, so
 * ProcessSubscriptions must be called afterwards to run and drop the queued callbacks that have
 * become ready.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.BlackDragon.Common.Settings;

namespace Telerik.BlackDragon.Client.Services.Implementation
{
    public class SettingsSubscriptionStorage
    {
        private readonly List<ISettingsTypeRegisteredSubscription> subscriptions = new List<ISettingsTypeRegisteredSubscription>();
        private readonly List<TypeRegistration> settingTypes = new List<TypeRegistration>();
        /// <summary>
        /// Scopes reported synchronized; entries are never removed here, so once a scope is in the
        /// set, subscriptions of that scope stay ready.
        /// </summary>
        private readonly HashSet<SettingScope> synchronizedSettings = new HashSet<SettingScope>();

        public void AddSubscription<T>(Action callback)
        {
            var typeRegistration = this.GetTypeSubscription<T>(callback);
            if (this.ShouldRunSubscription(typeRegistration))
            {
                callback();
            }
            else
            {
                this.subscriptions.Add(typeRegistration);
            }
        }

        public void ProcessSubscriptions()
        {
            // Iterates a copy because ProcessSubscription removes entries, and removing from the
            // list being enumerated would make foreach throw.
            List<ISettingsTypeRegisteredSubscription> typeRegistrations = new List<ISettingsTypeRegisteredSubscription>(this.subscriptions);
            foreach (var typeRegistration in typeRegistrations)
            {
                this.ProcessSubscription(typeRegistration);
            }
        }

        public void OnSettingsSynchronized(SettingScope scope)
        {
            this.synchronizedSettings.Add(scope);
        }

        public void OnSettingsTypeRegistered(IEnumerable<TypeRegistration> typeRegistrations)
        {
            this.settingTypes.AddRange(typeRegistrations);
            // Every queued subscription for the type is updated; if a type is registered again
            // with another scope, the last scope wins for queued subscriptions, while
            // GetTypeSubscription uses the first stored registration.
            foreach (var typeRegistration in typeRegistrations)
            {
                foreach (var subscription in this.subscriptions)
                {
                    if (subscription.Type == typeRegistration.Type)
                    {
                        subscription.IsTypeRegistered = true;
                        subscription.SettingScope = typeRegistration.SettingScope;
                    }
                }
            }
        }

        private void ProcessSubscription(ISettingsTypeRegisteredSubscription subscription)
        {
            if (this.ShouldRunSubscription(subscription))
            {
                // The callback runs before removal, so if it throws, the subscription stays queued
                // and a later ProcessSubscriptions call runs it again.
                subscription.Callback.Invoke();
                this.subscriptions.Remove(subscription);
            }
        }

        private bool ShouldRunSubscription(ISettingsTypeRegisteredSubscription subscription)
        {
            if (!subscription.IsTypeRegistered)
            {
                return false;
            }

            // For example, a type registered with scope A while only B is synchronized gives
            // false, and the subscription waits until A is reported.
            return this.synchronizedSettings.Contains(subscription.SettingScope);
        }

        private ISettingsTypeRegisteredSubscription GetTypeSubscription<T>(Action callback)
        {
            var typeSubscription = new SettingsTypeRegisteredSubscription<T>(callback);
            var typeRegistration = this.settingTypes.FirstOrDefault((x) => x.Type == typeof(T));
            if (typeRegistration != null)
            {
                typeSubscription.IsTypeRegistered = true;
                typeSubscription.SettingScope = typeRegistration.SettingScope;
            }
            return typeSubscription;
        }
    }

    internal class SettingsTypeRegisteredSubscription<T> : ISettingsTypeRegisteredSubscription
    {
        internal SettingsTypeRegisteredSubscription(Action callback)
        {
            this.Callback = callback;
        }

        public bool IsTypeRegistered
        {
            get;
            set;
        }

        public SettingScope SettingScope
        {
            get;
            set;
        }

        public Type Type
        {
            get
            {
                return typeof(T);
            }
        }

        public Action Callback
        {
            get;
            private set;
        }
    }
}
