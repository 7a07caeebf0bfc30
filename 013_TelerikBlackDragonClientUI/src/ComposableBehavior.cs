using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Interactivity;
using Telerik.BlackDragon.Common.ServiceLocation;

namespace Telerik.BlackDragon.Client.UI
{
    /// <summary>
    /// Represents a block of XAML functionality, exposable as a XAML Element <see cref="Behavior&lt;T&gt;"/>.
    /// </summary>
    /// <typeparam name="T">
    /// The type that the behavior can be attached to.
    /// </typeparam>
    public class ComposableBehavior<T> : Behavior<T>, ISupportInitialize
        where T : DependencyObject
    {
        /// <summary>
        /// Part of ISupportInitialize so that XAML calls EndInit after all properties are set.
        /// </summary>
        void ISupportInitialize.BeginInit()
        {
        }

        /// <summary>
        /// Imports are satisfied only after XAML initialization; subclasses must not use imported
        /// members before OnInitialized.
        /// </summary>
        void ISupportInitialize.EndInit()
        {
            AttributedModelServices.SatisfyImportsOnce(ServiceLocator.Current.GetInstance<ICompositionService>(), this);
            OnInitialized();
        }

        protected virtual void OnInitialized()
        {
        }
    }
}
