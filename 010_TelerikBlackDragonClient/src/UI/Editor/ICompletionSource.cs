/*
 * Adds items to a shared completion list for a location and context; sources are registered with
 * ICodeCompletionService.
 */
using System.Collections.Generic;
using Telerik.BlackDragon.Client.Core.Text.Editor;
using Telerik.BlackDragon.Client.Text;

namespace Telerik.BlackDragon.Client.UI.Editor
{
    public interface ICompletionSource
    {
        void AugmentCompletionSession(
            IList<CompletionListItem> completionListItems,
            TextLocation location,
            CompletionContext context);
    }
}
