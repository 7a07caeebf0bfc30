using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows.Markup;
using Telerik.BlackDragon.Common.ServiceLocation;

namespace Telerik.BlackDragon.Client.UI
{
    /// <summary>
    /// A base class for the composable markup extensions. A composable markup extension instance itself is 
    /// directly composable. Its implementation ensures that the exports will be injected after markup extension is
    /// constructed, not during construction.
    /// If a MarkupExtension instance is exported using declarative composition, and contains a composition point, 
    /// the imports on that export get satisfied too early in the markup extension processing pipeline. The value of 
    /// the composition point at the time will be 'null', as the host markup extension will not be constructed yet.
    /// This class implements ISupportInitialize to work around this issue and delay composition until after the 
    /// markup extension is constructed with its defined properties.
    /// </summary>
    public abstract class ComposableMarkupExtension : MarkupExtension, ISupportInitialize
    {
        /// <summary>
        /// Nothing to prepare before properties are set; all work happens in EndInit.
        /// </summary>
        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
            // Imports are satisfied here, after XAML has set the declared properties, so
            // composition points are not null at that time. This depends on ServiceLocator.Current
            // being set up with an ICompositionService before any markup using this class is
            // loaded.
            AttributedModelServices.SatisfyImportsOnce(ServiceLocator.Current.GetInstance<ICompositionService>(), this);
        }
    }
}
