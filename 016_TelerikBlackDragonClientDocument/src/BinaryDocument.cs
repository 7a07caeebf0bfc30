/*
 * Represents a file opened as raw binary rather than as text. Reloading finishes at once, and the
 * default view is a BinaryView built from this document and the service provider kept from
 * construction.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Core.Text;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Documents
{
    public partial class BinaryDocument : Document
    {
        private readonly IServiceProvider serviceProvider;

        public BinaryDocument(FileSystemReference fileSystemReference, IServiceProvider serviceProvider)
            : base(fileSystemReference)
        {
            this.serviceProvider = serviceProvider;
        }

        /// <summary>
        /// Returns an already finished task, so callers that await a reload continue immediately
        /// and nothing is reread.
        /// </summary>
        public override Task ReloadAsync()
        {
            return TaskCompletionSource.CompletedTask;
        }

        public override IDocumentView CreateDefaultView()
        {
            return new BinaryView(this, serviceProvider);
        }
    }
}
