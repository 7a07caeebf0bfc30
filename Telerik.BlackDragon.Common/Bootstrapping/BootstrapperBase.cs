namespace Telerik.BlackDragon.Common.Bootstrapping
{
    using Telerik.BlackDragon.Common.ServiceLocation;

    /// <summary>
    /// Starts a program's composition: Run builds it, and RegisterServiceLocator makes the locator over it the
    /// process-wide ServiceLocator.Current.
    /// </summary>
    public abstract class BootstrapperBase
    {
        private IServiceLocator serviceLocator;

        /// <summary>
        /// Created by CreateServiceLocator on first use.
        /// </summary>
        protected IServiceLocator ServiceLocator
        {
            get
            {
                if (this.serviceLocator == null)
                {
                    this.serviceLocator = this.CreateServiceLocator();
                }

                return this.serviceLocator;
            }
        }

        public abstract void Run();

        protected abstract IServiceLocator CreateServiceLocator();

        protected virtual void RegisterServiceLocator()
        {
            Telerik.BlackDragon.Common.ServiceLocation.ServiceLocator.Current = this.ServiceLocator;
        }
    }
}
