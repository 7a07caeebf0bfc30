/*
 * Tests how RouteBuilder maps contract methods, read through ReflectedHttpActionInfo, to routes.
 * It checks the verb, the template under the service prefix, and whether each parameter binds from
 * the route, body or query. It also checks the query string that CompleteTemplate appends. Each
 * nested type is a sample contract for one rule: explicit Route and HttpMethod attributes, verbs
 * inferred from method names, catch-all segments, routed contract parameters, unattributed
 * classes, app-scoped prefixes and duplex session factories.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.ServiceModel.Http;
using Telerik.BlackDragon.Common.ServiceModel.Http.Duplex;
using Telerik.BlackDragon.Common.ServiceModel.Http.Routing;
using Telerik.BlackDragon.Server.ServiceModel.Helpers;
using Xunit;

namespace Telerik.BlackDragon.Tests.ServiceModel
{
    public class RoutingTests
    {
        public class Item
        {
            public string Name { get; set; }
        }

        /// <summary>
        /// A parameter of this type expands into one placeholder per routed member, ordered by
        /// Order rather than by declaration, so Find gets {owner}/{version}.
        /// </summary>
        [RoutedContract]
        public class ItemKey
        {
            [RoutedMember(Name = "version", Order = 1)]
            public int Version { get; set; }

            [RoutedMember(Name = "owner", Order = 0)]
            public string Owner { get; set; }
        }

        /// <summary>
        /// Returning a task of this session type is what makes Build a duplex route.
        /// </summary>
        public interface IBuildSession : IOperationSession<object>
        {
        }

        /// <summary>
        /// The service prefix; each method's route is appended to it.
        /// </summary>
        [Route("items")]
        public interface IItemServiceContract
        {
            [Route("{id}/name"), HttpMethod("put")]
            Task Rename(string id, [FromBody] string name);

            /// <summary>
            /// No Route attribute: the template is the prefix plus an id placeholder, and filter
            /// goes to the query string.
            /// </summary>
            Task<Item> GetItem(int id, [FromQuery] string filter);

            Task Patchwork(Item item);

            /// <summary>
            /// Neither the name nor an attribute gives a verb, so this falls back to POST; both
            /// parameters, including the nullable int, become placeholders.
            /// </summary>
            Task Compute(Guid id, int? revision);

            [Route("files/{*path}")]
            Task<byte[]> GetFile(string path);

            Task<Item> Find(ItemKey key);

            [Route("build/{id}")]
            Task<IBuildSession> Build(string id);
        }

        /// <summary>
        /// A class with no Route attribute: its prefix is the type name without the ServiceContract
        /// suffix, giving Order.
        /// </summary>
        public class OrderServiceContract
        {
            public Task<int> GetCount()
            {
                return Task.FromResult(0);
            }
        }

        /// <summary>
        /// AppRoute puts the service under apps/{appId}; the service name keeps apps/ but drops the
        /// placeholder.
        /// </summary>
        [AppRoute("/builds")]
        public interface IAppBuildServiceContract
        {
            Task Start();
        }

        private static Route GetRoute(Type contract, string method)
        {
            return new RouteBuilder().GetRoute(new ReflectedHttpActionInfo(contract.GetMethod(method)));
        }

        [Fact]
        public void ContractMethodsBecomeRoutesWithVerbsAndTemplates()
        {
            var rename = GetRoute(typeof(IItemServiceContract), "Rename");
            Assert.Equal(HttpMethod.Put, rename.HttpMethod);
            Assert.Equal("items/{id}/name", rename.Template);
            Assert.Equal(new[] { "id" }, rename.GetParameters());

            var getItem = GetRoute(typeof(IItemServiceContract), "GetItem");
            Assert.Equal(HttpMethod.Get, getItem.HttpMethod);
            Assert.Equal("items/{id}", getItem.Template);
            // Template holds only route placeholders; CompleteTemplate adds the query parameters,
            // and ToString prefixes the verb.
            Assert.Equal("items/{id}?filter={filter}", getItem.CompleteTemplate);
            Assert.Equal(typeof(Item), getItem.ActionInfo.ReturnType);
            Assert.Equal("GET: items/{id}?filter={filter}", getItem.ToString());
        }

        [Fact]
        public void VerbsFollowTheMethodNameAndFallBackToPost()
        {
            // The verb is taken from the method name, so Patchwork maps to PATCH, just as GetItem
            // maps to GET.
            Assert.Equal("PATCH", GetRoute(typeof(IItemServiceContract), "Patchwork").HttpMethod.Method);
            Assert.Equal(HttpMethod.Post, GetRoute(typeof(IItemServiceContract), "Compute").HttpMethod);
            // A plain Task carries no result, so ReturnType is null, while Task<Item> unwraps to
            // Item.
            Assert.Null(GetRoute(typeof(IItemServiceContract), "Compute").ActionInfo.ReturnType);
        }

        [Fact]
        public void ParametersBindFromRouteBodyOrQuery()
        {
            var bindings = new ReflectedHttpActionInfo(typeof(IItemServiceContract).GetMethod("Compute")).GetParameters().Select(p => p.Binding).ToArray();
            Assert.Equal(new[] { ParameterBinding.FromRoute, ParameterBinding.FromRoute }, bindings);

            Assert.Equal(ParameterBinding.FromBody, new ReflectedHttpActionInfo(typeof(IItemServiceContract).GetMethod("Patchwork")).GetParameters().Single().Binding);
            // Body-bound parameters add no placeholder, so Patchwork's template is the bare
            // prefix.
            Assert.Equal("items/{id}/{revision}", GetRoute(typeof(IItemServiceContract), "Compute").Template);
            Assert.Equal("items", GetRoute(typeof(IItemServiceContract), "Patchwork").Template);
            Assert.Equal(new[] { ParameterBinding.FromRoute, ParameterBinding.FromBody }, new ReflectedHttpActionInfo(typeof(IItemServiceContract).GetMethod("Rename")).GetParameters().Select(p => p.Binding).ToArray());
        }

        [Fact]
        public void WildcardsAndRoutedContractsShapeTheTemplate()
        {
            var getFile = GetRoute(typeof(IItemServiceContract), "GetFile");
            Assert.Equal("items/files/{*path}", getFile.Template);
            // Only this call strips the catch-all star; Template keeps it.
            Assert.Equal("items/files/{path}", getFile.GetTemplateWithoutCatchAll());

            Assert.Equal("items/{owner}/{version}", GetRoute(typeof(IItemServiceContract), "Find").Template);
        }

        [Fact]
        public void UnroutedServicesTakeTheirNameAndAppRoutesTheirPrefix()
        {
            Assert.Equal("Order", GetRoute(typeof(OrderServiceContract), "GetCount").Template);
            Assert.Equal("apps/{appId}/builds", GetRoute(typeof(IAppBuildServiceContract), "Start").Template);
            Assert.Equal("apps/builds", ServiceContractHelper.GetServiceName(typeof(IAppBuildServiceContract)));
            Assert.Equal("items", ServiceContractHelper.GetServiceName(typeof(IItemServiceContract)));
        }

        [Fact]
        public void SessionFactoriesBecomeDuplexRoutesWithoutVerbOrPlaceholders()
        {
            var build = GetRoute(typeof(IItemServiceContract), "Build");
            Assert.True(build.IsDuplex);
            // A duplex route has no HTTP verb and its template drops {id}; the duplex mapping uses
            // the method name as written.
            Assert.Null(build.HttpMethod);
            Assert.Equal("items/build", build.Template);
            Assert.Equal("duplex/items/Build", DuplexRouteHelper.GetRouteMapping(typeof(IItemServiceContract).GetMethod("Build")));
        }
    }
}
