/*
 * MEF-exported contract that turns a request URL into an HttpResponseMessage.
 */
using System.ComponentModel.Composition;
using System.Net.Http;

namespace Telerik.BlackDragon.Client.Simulator.Services.ExecuteProcessors
{
    [InheritedExport]
    public interface IRequestProcessor
    {
        HttpResponseMessage HandleRequest(string requestUrl);
    }
}
