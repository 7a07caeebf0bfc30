/*
 * Shows a binary document through an IBinaryViewControl resolved from the service provider when
 * the view is constructed.
 */
namespace Telerik.BlackDragon.Client.Documents
{
    using System;

    internal class BinaryView : DocumentView
    {
        private readonly IBinaryViewControl binaryViewControl;
        private readonly IServiceProvider serviceProvider;

        public override object EditorElement
        {
            get { return this.binaryViewControl; }
        }

        public BinaryView(BinaryDocument document, IServiceProvider serviceProvider)
            : base(document)
        {
            this.serviceProvider = serviceProvider;
            // The control is resolved once, here, and EditorElement returns this same instance on
            // every call.
            this.binaryViewControl = this.serviceProvider.GetService<IBinaryViewControl>();
        }
    }
}
