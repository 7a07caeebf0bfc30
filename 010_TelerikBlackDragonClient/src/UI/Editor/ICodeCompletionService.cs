/*
 * Shows completion lists at a text location, accepts completion sources that fill those lists, and
 * updates item descriptions from a string-to-string map.
 */
using System.Collections.Generic;
using Telerik.BlackDragon.Client.Core.Text.Editor;
using Telerik.BlackDragon.Client.Text;

namespace Telerik.BlackDragon.Client.UI.Editor
{
    public interface ICodeCompletionService
    {
        bool IsActive { get; }

        void RegisterCompeltionSource(ICompletionSource source);

        void ShowCompletionList(IList<CompletionListItem> completionListItems, TextLocation location, CompletionContext context);

        void UpdateCompletionItemsDescriptions(IDictionary<string, string> completionItemsDescriptions);
    }
}
