/*
 * MEF-exported, orderable and identifiable contract that tries to serve a named resource,
 * returning a status code and a content stream.
 */
using System.ComponentModel.Composition;
using System.IO;
using System.Net;
using Telerik.BlackDragon.Client.ComponentModel;

namespace Telerik.BlackDragon.Client.Simulator.Services.ExecuteProcessors
{
    [InheritedExport]
    public interface ISourceProcessor : IOrderable, IIdentifiable
    {
        bool TryProcess(string resourceName, out HttpStatusCode statusCode, out Stream content);
    }
}
