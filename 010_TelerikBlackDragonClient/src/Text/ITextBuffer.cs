/*
 * Versioned text store addressed by line and column spans, exposing an undo service, search, bulk
 * replacement and conversion between the TextSpan and IndexedSpan forms.
 */
using System;
using System.Collections.Generic;

namespace Telerik.BlackDragon.Client.Text
{
    public interface ITextBuffer : IUndoServiceProvider
    {
        int CurrentVersionNumber { get; }

        IVersionedSpanTranslator VersionedSpanTranslator { get; }

        int LineCount { get; }

        string Text { get; }

        event EventHandler<TextChangedEventArgs> Changed;

        /// <summary>
        /// Raised with cancellable arguments before a change, whereas Changed reports the applied
        /// change together with its new version number.
        /// </summary>
        event EventHandler<TextChangingEventArgs> Changing;

        int GetLineIndentation(int lineNumber);

        string GetText(TextSpan span);

        void Replace(string text);

        void Replace(TextSpan span, string text);

        void ReplaceAll(IEnumerable<KeyValuePair<TextSpan, string>> spans);

        TextSpan Find(string text);

        TextSpan Find(string text, int pos);

        IEnumerable<TextSpan> FindAll(ITextFindSettings settings);

        IndexedSpan GetIndexedSpan(TextSpan textSpan);
        
        TextSpan GetTextSpan(IndexedSpan textSpan);
    }
}
