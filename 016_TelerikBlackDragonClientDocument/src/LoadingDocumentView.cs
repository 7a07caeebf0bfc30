/*
 * A document view whose editor element is the ILoadingViewControl fetched from the service
 * provider when the view is constructed.
 */
using System;
using Telerik.BlackDragon.Client.Documents;

namespace Telerik.BlackDragon.Client.Documents
{
    public class LoadingDocumentView : DocumentView
    {
        private readonly IServiceProvider serviceProvider;
        private readonly ILoadingViewControl loadingViewControl;

        public LoadingDocumentView(IDocument document, IServiceProvider serviceProvider)
            : base(document)
        {
            this.serviceProvider = serviceProvider;
            // The control is resolved once here, so every read of EditorElement returns this same
            // instance.
            this.loadingViewControl = serviceProvider.GetService<ILoadingViewControl>();
        }

        public override object EditorElement
        {
            get
            {
                return this.loadingViewControl;
            }
        }
    }
}
