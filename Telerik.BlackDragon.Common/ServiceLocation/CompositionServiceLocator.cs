/*
 * Resolves services from a MEF export provider. Both lookups go through GetExportedValue, which
 * takes the first export that matches the type and contract name. GetInstance turns a missing
 * export into an ImportCardinalityMismatchException, while GetService returns null.
 */
namespace Telerik.BlackDragon.Common.ServiceLocation
{
    using System;
    using System.ComponentModel.Composition;
    using System.ComponentModel.Composition.Hosting;
    using System.Linq;

    /// <summary>
    /// Locates services among the exports of a MEF export provider (the composition container), by the contract name
    /// of the type or by a given one.
    /// </summary>
    public class CompositionServiceLocator : IServiceLocator
    {
        private readonly ExportProvider exportProvider;

        public CompositionServiceLocator(ExportProvider exportProvider)
        {
            this.exportProvider = exportProvider;
        }

        public object GetInstance(Type serviceType)
        {
            return this.GetInstance(serviceType, null);
        }

        public object GetInstance(Type serviceType, string key)
        {
            var instance = this.GetExportedValue(serviceType, key);
            // A null counts as missing, whether no export matched or the export's value was null.
            if (instance == null)
            {
                // The message names the key when one was given, and the type otherwise.
                throw new ImportCardinalityMismatchException("No export was found for " + (key ?? serviceType.ToString()) + ".");
            }

            return instance;
        }

        public object GetService(Type serviceType)
        {
            return this.GetExportedValue(serviceType, null);
        }

        private object GetExportedValue(Type serviceType, string key)
        {
            // A given key replaces the type's own contract name, but the lookup still passes the
            // service type alongside it.
            var contractName = key ?? AttributedModelServices.GetContractName(serviceType);
            // When several exports match, only the first is used.
            var export = this.exportProvider.GetExports(serviceType, null, contractName).FirstOrDefault();
            return export != null ? export.Value : null;
        }
    }
}
