/*
 * Holds the editor's format definitions in two parts: a dictionary from key to definition, and an
 * ordered list of keys whose positions give each tag's z-index. Every insertion first removes the
 * key from the list, then inserts it at the requested place, so each key appears once. Changed is
 * raised when a key's stored definition instance changes, on removal and on clearing. Lookups for
 * unknown keys fall back to one shared black-foreground definition.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Media;
using Telerik.Windows.Controls.CodeEditor.Tagging.Taggers;
using Telerik.Windows.Documents.Code.Tagging;
using Telerik.Windows.Documents.Code.Utilities;
using Telerik.Windows.Controls.CodeEditor.UI.Layers.UnderlineDecorations;
using System.Windows;
using Telerik.Windows.Controls.CodeEditor.Parsing;

namespace Telerik.Windows.Controls.CodeEditor.UI
{
	public class TextFormatDefinitionStack : IEnumerable<ITextFormatDefinitionKey>
	{
		/// <summary>
		/// This one static instance is returned for every missing key, across all stacks.
		/// </summary>
		private static readonly TextFormatDefinition DefaultFormatDefinition = new TextFormatDefinition(new SolidColorBrush(Colors.Black));

		#region Fields
		private readonly RadCodeEditor editor;

		/// <summary>
		/// Holds exactly the keys in the list below; every method updates both together.
		/// </summary>
		private readonly Dictionary<ITextFormatDefinitionKey, TextFormatDefinition> keyToFormatDefinition;
		/// <summary>
		/// List order is priority order: a key's index is its z-index in GetTagZIndex, so keys
		/// added later rank higher.
		/// </summary>
		private readonly List<ITextFormatDefinitionKey> textFormatDefinitionsList;
		#endregion Fields

		public TextFormatDefinitionStack(RadCodeEditor editor)
		{
			this.editor = editor;
			this.keyToFormatDefinition = new Dictionary<ITextFormatDefinitionKey, TextFormatDefinition>();
			this.textFormatDefinitionsList = new List<ITextFormatDefinitionKey>();

			this.InitDefaultDefinitions();
		}

		#region Private helpers
		/// <summary>
		/// Registration order fixes the default z-indices: Keyword gets 0, and the warning
		/// underline gets 8.
		/// </summary>
		private void InitDefaultDefinitions()
		{
			this.AddLast(ClassificationTypes.Keyword, new TextFormatDefinition(new SolidColorBrush(Colors.Blue)));
			this.AddLast(ClassificationTypes.Operator, new TextFormatDefinition(new SolidColorBrush(Colors.Red)));
			this.AddLast(ClassificationTypes.PreprocessorKeyword, new TextFormatDefinition(new SolidColorBrush(Colors.Gray)));
			this.AddLast(ClassificationTypes.Comment, new TextFormatDefinition(new SolidColorBrush(Colors.Green)));
			this.AddLast(ClassificationTypes.Identifier, new TextFormatDefinition(new SolidColorBrush(Colors.Cyan)));
			this.AddLast(TextSearchTagger.SearchFormatDefinition, new TextFormatDefinition(new Pen(new SolidColorBrush(Colors.Gray), 1.0)));
			this.AddLast(TextSearchTagger.SelectedWordFormatDefinition, new TextFormatDefinition(background: null, foreground: new SolidColorBrush(Color.FromArgb(255, 226, 230, 214)), underline: new Underline(new SolidColorBrush(Colors.Red), UnderlineDecorations.Wave), border: new Pen(new SolidColorBrush(Colors.Red), 1.0)));
			this.AddLast(SimpleUnderlineTagger.ErrorUnderlineDefinition, new TextFormatDefinition(new Underline(new SolidColorBrush(Colors.Red), UnderlineDecorations.Wave)));
			this.AddLast(SimpleUnderlineTagger.WarningUnderlineDefinition, new TextFormatDefinition(new Underline(new SolidColorBrush(Colors.Green), UnderlineDecorations.DashLine)));

			// Each AddLast already raises Changed for a new key, so this adds one more
			// notification after the full default set is in place.
			this.OnChanged();
		}

		/// <summary>
		/// Returns 0 both for tags without a format key or an unregistered key and for the key at
		/// index 0, so the two cases are indistinguishable.
		/// </summary>
		internal int GetTagZIndex(ITag tag)
		{
			var taggedWithKey = tag as ITextFormattingTag;

			if (taggedWithKey != null)
			{
				TextFormatDefinition textFormatDefinition;

				if (this.keyToFormatDefinition.TryGetValue(taggedWithKey.FormatDefinitionKey, out textFormatDefinition))
				{
					return this.textFormatDefinitionsList.IndexOf(taggedWithKey.FormatDefinitionKey);
				}
			}

			return 0;
		}
		#endregion Private helpers

		/// <summary>
		/// The string overloads find a stored entry only when a TextFormatDefinitionKey built from
		/// the same name compares equal to the stored key under the dictionary's equality.
		/// </summary>
		public TextFormatDefinition GetTextFormatDefinition(string formatDefinitionName)
		{
			return this.GetTextFormatDefinition(new TextFormatDefinitionKey(formatDefinitionName));
		}

		public TextFormatDefinition GetTextFormatDefinition(ITextFormatDefinitionKey formatDefinitionKey)
		{
			TextFormatDefinition textFormatDefinition;

			if (this.keyToFormatDefinition.TryGetValue(formatDefinitionKey, out textFormatDefinition))
			{
				return textFormatDefinition;
			}

			return TextFormatDefinitionStack.DefaultFormatDefinition;
		}

		public bool AddBefore(string presentedFormatDefinitionName,
							string formatDefinitionName, TextFormatDefinition formatDefinition)
		{
			return this.AddBefore(new TextFormatDefinitionKey(presentedFormatDefinitionName), new TextFormatDefinitionKey(formatDefinitionName), formatDefinition);
		}

		/// <summary>
		/// Returns false and leaves both the list and the dictionary untouched when the presented
		/// key is absent.
		/// </summary>
		public bool AddBefore(ITextFormatDefinitionKey presentedFormatDefinitionKey,
							ITextFormatDefinitionKey formatDefinitionKey, TextFormatDefinition formatDefinition)
		{
			Guard.ThrowExceptionIfNull(presentedFormatDefinitionKey, "presentedFormatDefinitionKey");
			Guard.ThrowExceptionIfNull(formatDefinitionKey, "formatDefinitionKey");
			Guard.ThrowExceptionIfNull(formatDefinition, "formatDefinition");

			// Read before AddToDictionary, which may remove the new key from the list. When the new
			// key already sits ahead of the presented key, the index is moved down by one to match.
			int presentedNameIndex = this.textFormatDefinitionsList.IndexOf(presentedFormatDefinitionKey);

			if (presentedNameIndex != -1)
			{
				int existingIndex = this.textFormatDefinitionsList.IndexOf(formatDefinitionKey);

				if (existingIndex != -1 && existingIndex < presentedNameIndex)
				{
					presentedNameIndex--;
				}

				bool isNewDefinition = this.AddToDictionary(formatDefinitionKey, formatDefinition);

				// Inserting at the presented key's index pushes that key one place later. Example:
				// for [A,B,C], AddBefore(C, A) gives index 1 and then [B,A,C].
				this.textFormatDefinitionsList.Insert(presentedNameIndex, formatDefinitionKey);

				if (isNewDefinition)
				{
					this.OnChanged();
				}

				return true;
			}

			return false;
		}

		public bool AddAfter(string presentedFormatDefinitionName,
							string formatDefinitionName, TextFormatDefinition formatDefinition)
		{
			return this.AddAfter(new TextFormatDefinitionKey(presentedFormatDefinitionName), new TextFormatDefinitionKey(formatDefinitionName), formatDefinition);
		}

		/// <summary>
		/// Returns false and changes nothing when the presented key is absent.
		/// </summary>
		public bool AddAfter(ITextFormatDefinitionKey presentedFormatDefinitionKey,
							ITextFormatDefinitionKey formatDefinitionKey, TextFormatDefinition formatDefinition)
		{
			Guard.ThrowExceptionIfNull(presentedFormatDefinitionKey, "presentedFormatDefinitionKey");
			Guard.ThrowExceptionIfNull(formatDefinitionKey, "formatDefinitionKey");
			Guard.ThrowExceptionIfNull(formatDefinition, "formatDefinition");

			int presentedNameIndex = this.textFormatDefinitionsList.IndexOf(presentedFormatDefinitionKey);

			if (presentedNameIndex != -1)
			{
				int existingIndex = this.textFormatDefinitionsList.IndexOf(formatDefinitionKey);

				// Uses <= because a key placed after itself must land back where it was. Example:
				// for [A,B,C], AddAfter(B, A) moves the index 1 to 0; removing A gives [B,C], and
				// inserting at 1 yields [B,A,C]. AddAfter(B, B) leaves [A,B,C].
				if (existingIndex != -1 && existingIndex <= presentedNameIndex)
				{
					presentedNameIndex--;
				}

				bool isNewDefinition = this.AddToDictionary(formatDefinitionKey, formatDefinition);

				this.textFormatDefinitionsList.Insert(presentedNameIndex + 1, formatDefinitionKey);

				if (isNewDefinition)
				{
					this.OnChanged();
				}

				return true;
			}

			return false;
		}

		public void AddFirst(string formatDefinitionName, TextFormatDefinition formatDefinition)
		{
			this.AddFirst(new TextFormatDefinitionKey(formatDefinitionName), formatDefinition);
		}

		/// <summary>
		/// Moves an existing key to index 0, giving it the lowest z-index, and shifts every other
		/// key up by one.
		/// </summary>
		public void AddFirst(ITextFormatDefinitionKey formatDefinitionKey, TextFormatDefinition formatDefinition)
		{
			Guard.ThrowExceptionIfNull(formatDefinitionKey, "formatDefinitionKey");
			Guard.ThrowExceptionIfNull(formatDefinition, "formatDefinition");


			bool isNewDefinition = this.AddToDictionary(formatDefinitionKey, formatDefinition);

			this.textFormatDefinitionsList.Insert(0, formatDefinitionKey);

			if (isNewDefinition)
			{
				this.OnChanged();
			}
		}

		public void AddLast(string formatDefinitionName, TextFormatDefinition formatDefinition)
		{
			this.AddLast(new TextFormatDefinitionKey(formatDefinitionName), formatDefinition);
		}

		/// <summary>
		/// Moves an existing key to the end, making it the highest z-index.
		/// </summary>
		public void AddLast(ITextFormatDefinitionKey formatDefinitionKey, TextFormatDefinition formatDefinition)
		{
			Guard.ThrowExceptionIfNull(formatDefinitionKey, "formatDefinitionKey");
			Guard.ThrowExceptionIfNull(formatDefinition, "formatDefinition");

			bool isNewDefinition = this.AddToDictionary(formatDefinitionKey, formatDefinition);

			this.textFormatDefinitionsList.Add(formatDefinitionKey);

			if (isNewDefinition)
			{
				this.OnChanged();
			}
		}

		/// <summary>
		/// Keeps each key in the list only once: the caller inserts the key again at its new place.
		/// Returns whether the stored definition instance changed; callers raise Changed only then,
		/// after reinserting the key, so reinserting the same instance at a new position raises no event.
		/// </summary>
		private bool AddToDictionary(ITextFormatDefinitionKey formatDefinitionKey, TextFormatDefinition formatDefinition)
		{
			// remove it if already exists
			this.textFormatDefinitionsList.Remove(formatDefinitionKey);

			TextFormatDefinition alreadyAddedFormatDefinition;

			this.keyToFormatDefinition.TryGetValue(formatDefinitionKey, out alreadyAddedFormatDefinition);

			this.keyToFormatDefinition[formatDefinitionKey] = formatDefinition;

			// check if just overwrite previous key
			return alreadyAddedFormatDefinition != formatDefinition;
		}

		public bool Remove(string formatDefinitionName)
		{
			return this.Remove(new TextFormatDefinitionKey(formatDefinitionName));
		}

		/// <summary>
		/// The list entry is removed only when the dictionary held the key, so an absent key raises
		/// no Changed.
		/// </summary>
		public bool Remove(ITextFormatDefinitionKey formatDefinitionKey)
		{
			Guard.ThrowExceptionIfNull(formatDefinitionKey, "formatDefinitionKey");

			bool contains = this.keyToFormatDefinition.Remove(formatDefinitionKey);

			if (contains)
			{

				this.textFormatDefinitionsList.Remove(formatDefinitionKey);

				this.OnChanged();
			}

			return contains;
		}

		public bool Contains(string formatDefinitionName)
		{
			return this.Contains(new TextFormatDefinitionKey(formatDefinitionName));
		}


		public bool Contains(ITextFormatDefinitionKey formatDefinitionKey)
		{
			Guard.ThrowExceptionIfNull(formatDefinitionKey, "formatDefinitionKey");

			return this.keyToFormatDefinition.ContainsKey(formatDefinitionKey);
		}

		/// <summary>
		/// An already empty stack returns early without raising Changed.
		/// </summary>
		public void Clear()
		{
			if (this.textFormatDefinitionsList.Count == 0)
			{
				return;
			}

			this.keyToFormatDefinition.Clear();
			this.textFormatDefinitionsList.Clear();

			this.OnChanged();
		}

		/// <summary>
		/// Enumerates keys in z-index order. Adding or removing keys during enumeration makes the
		/// list enumerator throw.
		/// </summary>
		public IEnumerator<ITextFormatDefinitionKey> GetEnumerator()
		{
			return this.textFormatDefinitionsList.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.textFormatDefinitionsList.GetEnumerator();
		}

		#region Changed event
		public event EventHandler Changed;

		/// <summary>
		/// Handlers receive this stack as sender and no details, so they must re-read the whole
		/// stack.
		/// </summary>
		protected virtual void OnChanged()
		{
			if (this.Changed != null)
			{
				this.Changed(this, EventArgs.Empty);
			}
		}
		#endregion Changed event
	}
}
