/*
 * Builds one text block per visible line. Each line is split into runs: plain runs for untagged
 * text and coloured runs for classified spans. Colour comes from the matching format definition's
 * Foreground, and tabs are expanded to the editor's tab string. Per-update editor text settings
 * are captured in UpdateUIOverride and copied onto every block. Blocks and runs are pooled, and a
 * block's inlines are cleared when it returns to the pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Telerik.Windows.Documents.Code.Tagging;
using Telerik.Windows.Documents.Code.Text;
using Telerik.Windows.Documents.Code.Utilities;
using Telerik.Windows.Controls.CodeEditor.UI.TextRendering;

namespace Telerik.Windows.Controls.CodeEditor.UI.Layers
{
	internal class TextUILayer : LineBasedUILayer<ClassificationTag>
	{
		/// <summary>
		/// Null until the first update. GetLineUIElements dereferences it, so UpdateUIOverride must
		/// rebuild it from the editor before the base update runs.
		/// </summary>
		private TextProperties textProperties = null;

		public override string Name
		{
			get { return "Text"; }
		}

		protected override void UpdateUIOverride(UIUpdateContext updateContext, TextSnapshotSpan changedSnapshotSpan)
		{
			this.textProperties = new TextProperties(updateContext.Editor);

			base.UpdateUIOverride(updateContext, changedSnapshotSpan);
		}

		#region Line based UILayer overrides

		/// <summary>
		/// Walks the normalized tags in order with a cursor, lineStart. Example for line [10,30)
		/// with tags [12,15) and [20,25): plain 10..12, coloured 12..15, plain 15..20, coloured
		/// 20..25, then trailing plain 25..30.
		/// </summary>
		protected override IEnumerable<FrameworkElement> GetLineUIElements(
			Span currentLineSpan, IEnumerable<TagSpan<ClassificationTag>> tags, UIUpdateContext updateContext)
		{
			tags = LineBasedUILayer<ClassificationTag>.NormalizeByTextFormatDefinitionPriority(currentLineSpan, tags, updateContext);

			string tabString = updateContext.Editor.Properties.TabString;
			TextSnapshot snapshot = updateContext.Document.CurrentSnapshot;

			RadTextBlock textBlock = this.GetElementFromPool<RadTextBlock>();
			textBlock.FontFamily = updateContext.Editor.FontFamily;
			// no special ranges
			if (tags.DefaultIfEmpty() == null)
			{
				textBlock.Text = snapshot.GetText(currentLineSpan);
				textBlock.Text = this.SanitizeTabs(textBlock.Text, tabString);
			}
			else
			{
				int lineStart = currentLineSpan.Start;
				int lineEnd = currentLineSpan.End;

				foreach (var tagSpan in tags)
				{
					Span textFormatSpan = tagSpan.SnapshotSpan.Span;

					// A tag starting before the cursor overlaps text already emitted, so it is
					// skipped entirely.
					if (lineStart <= textFormatSpan.Start)
					{
						Span nonHightlightSpan = Span.FromBounds(lineStart, textFormatSpan.Start);

						if (!nonHightlightSpan.IsEmpty)
						{
							RadRun run = this.GetRun(snapshot.GetText(nonHightlightSpan), tabString);
							textBlock.Inlines.Add(run);
						}

						// The cursor moves past an empty tag too. Only non-empty spans get a run,
						// because GetFormattedRun throws on empty text.
						lineStart = textFormatSpan.End;

						if (!textFormatSpan.IsEmpty)
						{
							TextFormatDefinition tfd = updateContext.Editor.TextFormatDefinitions.GetTextFormatDefinition(tagSpan.Tag.ClassificationType);
							string text = snapshot.GetText(textFormatSpan);

							RadRun formattedRun = this.GetFormattedRun(text, tfd, tabString);
							textBlock.Inlines.Add(formattedRun);
						}
					}
				}

				{
					Span nonHightlightSpan = Span.FromBounds(lineStart, lineEnd);

					if (!nonHightlightSpan.IsEmpty)
					{
						RadRun run = this.GetRun(snapshot.GetText(nonHightlightSpan), tabString);
						textBlock.Inlines.Add(run);
					}
				}
			}

			// Applied after the inlines are built, so a reused block gets the current update's
			// settings.
			this.textProperties.CopyPropertiesTo(textBlock);

			// Records which snapshot span this block shows.
			this.uiElementToSnapshotSpanCache.Add(textBlock, new TextSnapshotSpan(snapshot, currentLineSpan));

			return new List<FrameworkElement>() { textBlock };
		}

		/// <summary>
		/// This layer overrides the whole-line builder, so the per-part builder is not expected to
		/// run; reaching it throws.
		/// </summary>
		protected override FrameworkElement GetLinePartUIElement(
			ClassificationTag tag, Span span, UIUpdateContext updateContext)
		{
			throw new InvalidOperationException();
		}

		protected override void ResetPooledElementProperties(object element)
		{
			var run = element as RadRun;

			if (run != null)
			{
				// No properties are changed when pooled.
				return;
			}

			var textBlock = element as RadTextBlock;

			if (textBlock != null)
			{
				// A pooled block would otherwise keep the previous line's runs and show them
				// again.
				textBlock.Inlines.Clear();
			}
		}

		#endregion LineBasedUILayer overrides

		#region Private helpers

		/// <summary>
		/// Example: if TabString is four spaces, "\tx" becomes "    x".
		/// </summary>
		private string SanitizeTabs(string input, string tabString)
		{
			return input.Replace("\t", tabString);
		}

		private RadRun GetRun(string text, string tabString)
		{
			return this.GetFormattedRun(text, null, tabString);
		}

		private RadRun GetFormattedRun(string text, TextFormatDefinition textFormatting, string tabString)
		{
			// Callers check IsEmpty before calling, so an empty string here breaks that contract.
			if (string.IsNullOrEmpty(text))
			{
				throw new ArgumentException("text must not be null or empty");
			}

			text = this.SanitizeTabs(text, tabString);

			var run = this.GetElementFromPool<RadRun>();

			run.Text = text;

			// With no definition, as with plain runs, Foreground is left untouched.
			if (textFormatting != null)
			{
				run.Foreground = textFormatting.Foreground;
			}

			return run;
		}
		#endregion Private helpers
	}
}
