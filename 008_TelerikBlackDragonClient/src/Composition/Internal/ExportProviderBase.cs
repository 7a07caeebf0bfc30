/*
 * Export provider that follows another provider's change events. Assigning SourceProvider unhooks
 * both handlers from the previous provider before hooking them to the new one, so only the current
 * source drives the two abstract handlers. Assigning the same instance again does nothing, which
 * prevents a second subscription, and assigning null only detaches.
 */
using System.ComponentModel.Composition.Hosting;

namespace Telerik.BlackDragon.Client.Composition.Internal
{
    public abstract class ExportProviderBase : ExportProvider
    {
        private ExportProvider sourceProvider;
        public ExportProvider SourceProvider
        {
            get
            {
                return this.sourceProvider;
            }

            set
            {
                if (value != this.sourceProvider)
                {
                    if (this.sourceProvider != null)
                    {
                        this.sourceProvider.ExportsChanging -= OnSourceProviderExportsChanging;
                        this.sourceProvider.ExportsChanged -= OnSourceProviderExportsChanged;
                    }

                    this.sourceProvider = value;

                    if (this.sourceProvider != null)
                    {
                        this.sourceProvider.ExportsChanging += OnSourceProviderExportsChanging;
                        this.sourceProvider.ExportsChanged += OnSourceProviderExportsChanged;
                    }
                }
            }
        }

        protected abstract void OnSourceProviderExportsChanging(object sender, ExportsChangeEventArgs e);

        protected abstract void OnSourceProviderExportsChanged(object sender, ExportsChangeEventArgs e);
    }
}
