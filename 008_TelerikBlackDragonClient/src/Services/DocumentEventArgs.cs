namespace Telerik.BlackDragon.Client.Services
{
    using System;

    using Telerik.BlackDragon.Client.Documents;

    /// <summary>
    /// Provides data for document events.
    /// </summary>
    public class DocumentEventArgs : EventArgs
    {
        #region Fields

        /// <summary>
        /// Readonly, so every handler sees the same reference; the constructor does no null check,
        /// so it may be null.
        /// </summary>
        private readonly IDocument document;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentEventArgs"/> class.
        /// </summary>
        /// <param name="document"> The document. </param>
        public DocumentEventArgs(IDocument document)
        {
            this.document = document;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the document.
        /// </summary>
        /// <returns> The document. </returns>
        public IDocument Document
        {
            get
            {
                return this.document;
            }
        }

        #endregion
    }
}
