/*
 * An operation context that collects requests into one batch, reports request and response
 * progress through settable reporters, and sends the batch sequentially or not.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.ServerClient
{
    public interface IHttpBatchOperationContext : IHttpOperationContext
    {
        IProgress<Percentage> RequestProgress { get; set; }

        IProgress<Percentage> ResponseProgress { get; set; }

        Task SendBatchAsync(bool isSequential);
    }
}
