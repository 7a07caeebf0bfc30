/*
 * Keeps a registry that maps names to sets of target objects, fed by the WPF attached property
 * CommandTargetName. When the property is set to a non-null name, the static change callback
 * resolves the register through the service locator and registers the element under the new name.
 * A name change registers under the new name only; the entry under the old name is left as is.
 * Register and unregister raise events carrying the name and the target. GetCommandTargets returns
 * the stored set.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;

using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Common.ServiceLocation;

namespace Telerik.BlackDragon.Client.UI
{
    /// <summary>
    /// With a Shared creation policy, a MEF container hands out a single instance of this register.
    /// </summary>
    [Export(typeof(ICommandTargetRegister))]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.Shared)]
    public class CommandTargetRegister : ICommandTargetRegister
    {
        public static readonly DependencyProperty CommandTargetNameProperty =
            DependencyProperty.RegisterAttached("CommandTargetName", typeof(string), typeof(CommandTargetRegister), new PropertyMetadata(null, OnCommandTargetNameChanged));

        /// <summary>
        /// Each name maps to a set. Registering the same target twice under one name keeps one
        /// entry, but the Registered event fires both times.
        /// </summary>
        private readonly Dictionary<string, HashSet<object>> commandTargetsByName = new Dictionary<string, HashSet<object>>();

        public event System.EventHandler<CommandTargetEventArgs> CommandTargetRegistered;

        public event System.EventHandler<CommandTargetEventArgs> CommandTargetUnregistered;

        public static string GetCommandTargetName(DependencyObject obj)
        {
            return (string)obj.GetValue(CommandTargetNameProperty);
        }
        
        public static void SetCommandTargetName(DependencyObject obj, string value)
        {
            obj.SetValue(CommandTargetNameProperty, value);
        }

        public void RegisterCommandTarget(string name, object commandTarget)
        {
            HashSet<object> targets;
            // The first registration for a name creates its set. Sets are not removed when they
            // become empty.
            if (!this.commandTargetsByName.TryGetValue(name, out targets))
            {
                targets = new HashSet<object>();
                this.commandTargetsByName[name] = targets;
            }

            targets.Add(commandTarget);

            this.RaiseCommandTargetRegistered(name, commandTarget);
        }

        public void UnregisterCommandTarget(string name, object commandTarget)
        {
            HashSet<object> targets;
            // An unknown name does nothing and raises no event. For a known name, the Unregistered
            // event fires even if the target was not in the set.
            if (this.commandTargetsByName.TryGetValue(name, out targets))
            {
                targets.Remove(commandTarget);

                this.RaiseCommandTargetUnregistered(name, commandTarget);
            }
        }

        public IEnumerable<object> GetCommandTargets(string name)
        {
            // The guard keeps a null name away from ContainsKey, which throws on a null key.
            // Unknown names yield an empty sequence.
            if (string.IsNullOrEmpty(name) || !this.commandTargetsByName.ContainsKey(name))
            {
                return Enumerable.Empty<object>();
            }

            // This returns the stored set itself, not a copy, so later registrations show up
            // through it.
            return this.commandTargetsByName[name];
        }

        private static void OnCommandTargetNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static and has no instance, so it takes the register from the
            // service locator each time.
            IServiceLocator serviceLoctor = ServiceLocator.Current;
            ICommandTargetRegister commandTargetRegister = serviceLoctor.GetInstance<ICommandTargetRegister>();
            string newName = (string)e.NewValue;
            if (newName != null)
            {
                commandTargetRegister.RegisterCommandTarget(newName, d);
            }
        }
        
        private void RaiseCommandTargetRegistered(string name, object target)
        {
            var handlers = this.CommandTargetRegistered;
            if (handlers != null)
            {
                handlers(this, new CommandTargetEventArgs(name, target));
            }
        }
        
        private void RaiseCommandTargetUnregistered(string name, object target)
        {
            var handlers = this.CommandTargetUnregistered;
            if (handlers != null)
            {
                handlers(this, new CommandTargetEventArgs(name, target));
            }
        }
    }
}
