/*
 * Supplies the root nodes of the backend data navigator. MEF exports it as an
 * IDataNavigatorProvider and imports the service provider and authentication service into it.
 * GetNavigatorNodesAsync asks the authentication service for the user's accounts. It then maps
 * each tenant to an AccountNode that carries the tenant's id and name and shares the imported
 * service provider.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Modules.DataNavigator.ItemNodes;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.ItemNodes;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Services;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Providers;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.Data;
using Telerik.Ice.Client.Configuration;

namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Providers
{
    [Export(typeof(IDataNavigatorProvider))]
    class EverliveDataNavigatorProvider : IDataNavigatorProvider
    {
        /// <summary>
        /// Both imports must be satisfied before GetNavigatorNodesAsync runs, because it
        /// dereferences them without checks.
        /// </summary>
        [Import]
        public System.IServiceProvider ServiceProvider
        {
            get;
            set;
        }

        [Import]
        public IAuthenticationService AuthenticationService
        {
            get;
            set;
        }

        public async Task<IEnumerable<DataNavigatorNode>> GetNavigatorNodesAsync()
        {
            var userAccounts = await this.AuthenticationService.GetAccounts();

            // This is a deferred LINQ projection, so AccountNodes are built when the caller
            // enumerates the result and rebuilt on each enumeration. An empty account list yields
            // no nodes.
            return
                from userAccount in userAccounts
                select this.CreateNavigatorNode(userAccount);
        }

        private DataNavigatorNode CreateNavigatorNode(Tenant userAccount)
        {
            return new AccountNode(this.ServiceProvider, userAccount.Id, userAccount.Name);
        }
    }
}
