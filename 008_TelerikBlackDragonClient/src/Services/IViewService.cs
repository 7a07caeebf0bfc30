using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Documents;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Services
{
    /// <summary>
    /// Manages <see cref="IView"/> instances.
    /// </summary>
	[SuppressMessage("Microsoft.Design", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Views")]
	public interface IViewService
	{
		/// <summary>
		/// Occurs when the active view has changed.
		/// </summary>
		event EventHandler<ViewChangedEventArgs> ActiveViewChanged;

        /// <summary>
        /// Occurs when a view is about to open.
        /// </summary>
        event EventHandler<ViewEventArgs> ViewOpening;

        /// <summary>
        /// Occurs after a view has been opened.
        /// </summary>
        event EventHandler<ViewChangedEventArgs> ViewOpened;

        /// <summary>
        /// Occurs after a view has been closed.
        /// </summary>
        event EventHandler<ViewEventArgs> ViewClosed;

		/// <summary>
		/// Gets or sets the active view.
		/// </summary>
		IView ActiveView { get; set; }

		/// <summary>
		/// Gets all opened views.
		/// </summary>
		IEnumerable<IView> Views { get; }

        /// <summary>
        /// Gets a value indicating whether the specified file is opened as a view.
        /// </summary>
        /// <param name="file">Reference of the file.</param>
        bool IsFileOpened(FileSystemReference file);

        /// <summary>
        /// Opens the item with the result of a specified load operation.
        /// </summary>
        /// <param name="itemReference">Reference of the item.</param>
        /// <param name="loadingDocumentTask">Task of document.</param>
        Task OpenViewAsync(FileSystemReference itemReference, Task<IDocument> loadingDocumentTask);

		/// <summary>
		/// Saves the specified views.
		/// </summary>
		/// <param name="views">The views.</param>
		Task<bool> SaveViews(IEnumerable<IView> views);

        /// <summary>
        /// Closes the specified views.
        /// </summary>
		/// <param name="views">The views.</param>
        /// <param name="showConfirmation">True to show confirmation message for unsaved views, otherwise - False.</param>
		/// <returns>true, if all views were closed; false, if not all views were closed; null, if the operation was cancelled.</returns>
        Task<bool?> TryCloseViews(IEnumerable<IView> views, bool showConfirmation);
    }
}
