namespace Telerik.BlackDragon.Common.ServiceLocation
{
    using System;
    using System.ComponentModel.Composition;
    using System.ComponentModel.Composition.Hosting;
    using System.Linq;

    /// <summary>
    /// Locates services among the exports of a MEF export provider (the composition container).
    /// </summary>
    public class CompositionServiceLocator : IServiceLocator
    {
        private readonly ExportProvider exportProvider;

        public CompositionServiceLocator(ExportProvider exportProvider)
        {
            this.exportProvider = exportProvider;
        }

        public T GetInstance<T>()
        {
            return this.exportProvider.GetExportedValue<T>();
        }

        public T GetInstance<T>(string key)
        {
            return this.exportProvider.GetExportedValue<T>(key);
        }

        public object GetInstance(Type serviceType)
        {
            var instance = this.GetService(serviceType);
            if (instance == null)
            {
                throw new ImportCardinalityMismatchException("No export was found for " + serviceType + ".");
            }

            return instance;
        }

        public bool TryGetInstance<T>(out T instance)
        {
            var export = this.exportProvider.GetExports<T>().FirstOrDefault();
            instance = export != null ? export.Value : default(T);
            return export != null;
        }

        public T GetService<T>()
        {
            T instance;
            this.TryGetInstance(out instance);
            return instance;
        }

        public object GetService(Type serviceType)
        {
            var contractName = AttributedModelServices.GetContractName(serviceType);
            var export = this.exportProvider.GetExports(serviceType, null, contractName).FirstOrDefault();
            return export != null ? export.Value : null;
        }
    }
}
