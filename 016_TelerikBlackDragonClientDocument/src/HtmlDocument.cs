/*
 * A code document whose default view is an HtmlDocumentView.
 */
using System;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Documents.Types;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Documents
{
    public class HtmlDocument : CodeDocument
	{
        public HtmlDocument(FileSystemReference fileSystemReference,
             IServiceProvider serviceProvider)
            : base(fileSystemReference, serviceProvider)
        {

        }

		public override IDocumentView CreateDefaultView()
		{
            // The composition service comes from the document's service provider, and the view's
            // imports are satisfied once before the view is returned, which runs the view's
            // OnImportsSatisfied initialization.
            var compositionService = this.ServiceProvider.GetService<ICompositionService>();

			var view = new HtmlDocumentView(this);
            AttributedModelServices.SatisfyImportsOnce(compositionService, view);

			return view;
		}
	}
}
