/*
 * Turns setting objects imported by MEF into type registrations, each pairing the object's runtime
 * type with the scope from its export metadata, and keeps them in a list. Registrations from
 * imports and from direct RegisterType calls take the same path: store, then raise TypeRegistered.
 * OnImportsSatisfied is forwarded to the import collection after composition.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.Settings;

using System.Collections.Specialized;

namespace Telerik.BlackDragon.Common.Data
{
    [Export(typeof(ISettingsTypeRegistry))]
    public class SettingsTypeRegistry : ISettingsTypeRegistry, IPartImportsSatisfiedNotification
    {
        private readonly RecomposableCollection<Lazy<ISettingObject, ISettingMetadata>> importedSettings;
        private readonly List<TypeRegistration> registeredTypes;

        public event EventHandler<EventArgs<TypeRegistration>> TypeRegistered;

        public IEnumerable<TypeRegistration> RegisteredTypes
        {
            get { return this.registeredTypes; }
        }

        [ImportMany(AllowRecomposition = true)]
        public IList<Lazy<ISettingObject, ISettingMetadata>> ImportedSettings
        {
            get { return this.importedSettings; }
        }

        public SettingsTypeRegistry()
        {
            // Two imports count as equal when their created values have the same runtime type;
            // comparing creates both Values.
            var importerComarer = new PredicateEqualityComparer<Lazy<ISettingObject, ISettingMetadata>>((x, y) => x.Value.GetType() == y.Value.GetType());
            this.importedSettings = new RecomposableCollection<Lazy<ISettingObject, ISettingMetadata>>(importerComarer);
            this.importedSettings.CollectionChanged += this.OnImportedSettingsCollectionChanged;
            this.registeredTypes = new List<TypeRegistration>();
        }

        public void RegisterType(TypeRegistration registration)
        {
            Argument.MustNotBeNull(registration, "registration");

            // No duplicate check: registering the same type twice stores two entries and raises
            // the event twice.
            this.registeredTypes.Add(registration);

            this.RaiseTypeRegisteredEvent(registration);
        }

        public virtual void OnImportsSatisfied()
        {
            this.importedSettings.OnImportsSatisfied();
        }

        private void OnImportedSettingsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // Only the first of NewItems is registered for each Add notification.
                var typeRegistration = CreateTypeRegistration((Lazy<ISettingObject, ISettingMetadata>)e.NewItems[0]);
                this.RegisterType(typeRegistration);
            }
        }

        private void RaiseTypeRegisteredEvent(TypeRegistration newRegistration)
        {
            // Copied to a local so an unsubscribe between the null check and the call cannot leave
            // a null delegate.
            var handler = this.TypeRegistered;
            if (handler != null)
            {
                var args = new EventArgs<TypeRegistration>(newRegistration);
                handler(this, args);
            }
        }

        private static TypeRegistration CreateTypeRegistration(Lazy<ISettingObject, ISettingMetadata> importedSetting)
        {
            return new TypeRegistration(importedSetting.Value.GetType(), importedSetting.Metadata.Scope);
        }
    }
}
