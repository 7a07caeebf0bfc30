/*
 * Base shell UI factory that registers itself with the SVsUIFactory service during construction.
 * It then supplies one element, keyed by the factory GUID and element id, whose WPF type is
 * TElement. The string constructor only parses the GUID and forwards to the Guid constructor.
 */
using System;

using Microsoft.Internal.VisualStudio.PlatformUI;
using Microsoft.VisualStudio.Shell.Interop;

namespace Telerik.BlackDragon.Client.Controls
{
    public abstract class FrameControlFactory<TElement> : WpfUIFactory
    {
        private readonly Guid factoryGuid;
        private readonly uint elementId;

        protected FrameControlFactory(string factoryGuid, uint elementId, IServiceProvider serviceProvider)
            : this(new Guid(factoryGuid), elementId, serviceProvider)
        {
        }

        protected FrameControlFactory(Guid factoryGuid, uint elementId, IServiceProvider serviceProvider)
            : base(serviceProvider)
        {
            this.factoryGuid = factoryGuid;
            this.elementId = elementId;

            // The service provider must supply SVsUIFactory here, because the cast result is used
            // directly on the next line.
            var uiFactories = (IVsRegisterUIFactories)base.ServiceProvider.GetService(typeof(SVsUIFactory));

            // The fields are assigned before this call, so they are already set whenever the shell
            // calls GetFactoryElements.
            uiFactories.RegisterUIFactory(ref factoryGuid, this);
        }

        /// <summary>
        /// The factory returns exactly one element, so each subclass serves a single TElement type
        /// under its id.
        /// </summary>
        protected override WpfUIFactoryElement[] GetFactoryElements()
        {
            return new[]
            {
                new WpfUIFactoryElement(this.factoryGuid, this.elementId, typeof(TElement))
            };
        }
    }
}
