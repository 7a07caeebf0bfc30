/*
 * Lets the user type to select items in a ListBox. Each typed character extends a search prefix,
 * which is matched case-insensitively against item text. The search starts at the current match or
 * after the selection and wraps around the list. A timer clears the prefix after 550 ms without
 * input. Typing the same character as the last accepted one cycles through the items that start
 * with the current prefix.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Threading;

namespace Telerik.BlackDragon.Client.UI.Behaviors
{
	public class TextSearchBehavior : Behavior<ListBox>
	{
		private static readonly TimeSpan timeoutTimeSpan = TimeSpan.FromMilliseconds(550);
		private const int StartingCharacterListSize = 10;

		public string TextPath { get; set; }

		protected override void OnAttached()
		{
			base.OnAttached();

			// Runs before the timer exists, which is why ClearSearch tests TimeoutTracker for
			// null.
			ClearSearch();
			TimeoutTracker = new DispatcherTimer();
            TimeoutTracker.Interval = timeoutTimeSpan;
            TimeoutTracker.Tick += OnClearSearch;

			AssociatedObject.TextInput += AssociatedObject_TextInput;
		}

		private void OnClearSearch(object sender, EventArgs e)
		{
			ClearSearch();
		}

		private void AssociatedObject_TextInput(object sender, TextCompositionEventArgs e)
		{
			HandleCharacter(e.Text);
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();
			AssociatedObject.TextInput -= AssociatedObject_TextInput;

			TimeoutTracker.Tick -= OnClearSearch;
		}

		private string SearchText { get; set; }

		private List<string> SearchCharacters { get; set; }

		private int MatchedItemIndex { get; set; }

		private DispatcherTimer TimeoutTracker { get; set; }

		private void ResetTimeout()
		{
			// Stopping and restarting resets the interval, so each keystroke gives a fresh 550 ms
			// before the prefix is cleared.
			if (TimeoutTracker.IsEnabled)
			{
				TimeoutTracker.Stop();
			}

			TimeoutTracker.Start();
		}

		private void ClearSearch()
		{
			SearchText = string.Empty;
			MatchedItemIndex = -1;
			if (SearchCharacters == null)
			{
                SearchCharacters = new List<string>(StartingCharacterListSize);
			}
			else
			{
				SearchCharacters.Clear();
			}

			if (TimeoutTracker != null)
			{
				TimeoutTracker.Stop();
			}
		}

		private bool HandleCharacter(string text)
		{
			bool wasTextUsed;
			var foundMatch = false;

			var items = AssociatedObject.Items;

			// Continues from the last match, or from the item after the selection when nothing has
			// matched since the last clear. With no selection, -1 plus one starts at item 0.
			var startIndex = (MatchedItemIndex >= 0) ? MatchedItemIndex : AssociatedObject.SelectedIndex + 1;

			// True when the character repeats the last accepted one. This turns on the fallback
			// that cycles among items matching the existing prefix.
			foundMatch = (SearchCharacters.Count > 0) &&
				(string.Compare(SearchCharacters[SearchCharacters.Count - 1], text, CultureInfo.CurrentCulture, CompareOptions.IgnoreCase) == 0);

			var matchedIndex = TryGetPrefixMatch(items, text, startIndex, foundMatch, out wasTextUsed);
			if (matchedIndex != -1)
			{
				var matchedItem = items[matchedIndex];
				AssociatedObject.SelectedIndex = matchedIndex;
				AssociatedObject.UpdateLayout();
				AssociatedObject.ScrollIntoView(matchedItem);

				MatchedItemIndex = matchedIndex;
				// Only a real prefix match extends SearchText. A fallback match moves the
				// selection but keeps the prefix, so repeating a letter keeps cycling.
				if (wasTextUsed)
				{
					SearchText += text;
					SearchCharacters.Add(text);
				}
			}

			ResetTimeout();

			return (matchedIndex != -1);
		}

		private int TryGetPrefixMatch(ItemCollection items, string text, int startItemIndex, bool searchForFallbackMatch, out bool wasTextUsed)
		{
			wasTextUsed = false;

			var fallbackMatch = -1;
			var prefixMatch = -1;
			var itemCount = items.Count;

			if (itemCount == 0)
			{
				return -1;
			}

			var modifiedSearchText = SearchText + text;
			if (string.IsNullOrEmpty(modifiedSearchText))
			{
				return -1;
			}

			var stringComparison = StringComparison.CurrentCultureIgnoreCase;

			// A start past the end, such as SelectedIndex + 1 on the last item, wraps to the first
			// item.
			if (startItemIndex >= itemCount)
			{
				startItemIndex = 0;
			}

			var isFirstIteration = true;
			var currentItemIndex = startItemIndex;
			while (currentItemIndex < itemCount)
			{
				var item = items[currentItemIndex];
				if (item != null)
				{
					var value = GetItemValue(item);

					if ((value != null) && value.StartsWith(modifiedSearchText, stringComparison))
					{
						wasTextUsed = true;
						prefixMatch = currentItemIndex;
						break;
					}

					// Fallback search
					else if (searchForFallbackMatch)
					{
						// The fallback skips the first item examined, normally the current match.
						// Example: with items Apple, Avocado and Banana, and Apple matched by "a",
						// typing "a" again finds no "aa". It skips Apple, records Avocado (index
						// 1) as the fallback and returns 1.
						if (!isFirstIteration &&
							(SearchText != string.Empty) &&
							(value != null))
						{
							if ((fallbackMatch == -1) &&
								value.StartsWith(SearchText, stringComparison))
							{
								fallbackMatch = currentItemIndex;
							}
						}
						else
						{
							isFirstIteration = false;
						}
					}
				}

				++currentItemIndex;
				if (currentItemIndex >= itemCount)
				{
					currentItemIndex = 0;
				}

				// Stop if we wrapped
				if (currentItemIndex == startItemIndex)
				{
					// Every item has now been examined once.
					break;
				}
			}

			if ((prefixMatch == -1) &&
				(fallbackMatch != -1))
			{
				prefixMatch = fallbackMatch;
			}

			return prefixMatch;
		}

		protected virtual string GetItemValue(object item)
		{
			if (TextPath != null)
			{
				// With TextPath set, the property of that name is read by reflection and converted
				// with ToString. A null property value yields null, which never matches.
				var propertyValue = item.GetType().GetProperty(TextPath).GetValue(item, null);
				return propertyValue != null ? propertyValue.ToString() : null;
			}
			else if (item != null)
			{
				return item.ToString();
			}

			return String.Empty;
		}
	}
}
