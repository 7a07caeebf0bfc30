/*
 * Describes a text format as a foreground, background, border pen and underline. These are set
 * only through the constructors, and any part a constructor doesn't take stays null. Equals,
 * GetHashCode and the == and != operators all compare these four properties.
 */
using System.Windows.Media;

namespace Telerik.Windows.Controls.CodeEditor.UI
{
	public class TextFormatDefinition
	{
		public Brush Foreground
		{
			get;
			private set;
		}

		public Brush Background
		{
			get;
			private set;
		}

		public Pen Border
		{
			get;
			private set;
		}

		public Underline Underline
		{
			get;
			private set;
		}

		public TextFormatDefinition(Brush foreground)
		{
			this.Foreground = foreground;
		}

		public TextFormatDefinition(Brush foreground, Brush background)
		{
			this.Foreground = foreground;
			this.Background = background;
		}

		public TextFormatDefinition(Underline underline)
		{
			this.Underline = underline;
		}

		public TextFormatDefinition(Pen border)
		{
			this.Border = border;
		}

		public TextFormatDefinition(Brush foreground, Brush background, Underline underline, Pen border)
		{
			this.Foreground = foreground;
			this.Background = background;
			this.Underline = underline;
			this.Border = border;
		}

		public override int GetHashCode()
		{
			// Starts from a fixed seed and XORs in the hash of each non-null property. XOR ignores
			// order, so swapping foreground and background gives the same hash.
			int hashCode = 10301;
			if (this.Foreground != null)
			{
				hashCode ^= this.Foreground.GetHashCode();
			}

			if (this.Background != null)
			{
				hashCode ^= this.Background.GetHashCode();
			}

			if (this.Border != null)
			{
				hashCode ^= this.Border.GetHashCode();
			}

			if (this.Underline != null)
			{
				hashCode ^= this.Underline.GetHashCode();
			}

			return hashCode;
		}

		public override bool Equals(object obj)
		{
			TextFormatDefinition that = obj as TextFormatDefinition;
			if (that == null)
			{
				return false;
			}

			// Delegates to the == operator, so Equals and == always agree.
			return this == that;
		}

		public bool Equals(TextFormatDefinition other)
		{
			return this == other;
		}

		public static bool operator ==(TextFormatDefinition left, TextFormatDefinition right)
		{
			if (ReferenceEquals(left, right))
			{
				return true;
			}

			if (ReferenceEquals(left, null))
			{
				return ReferenceEquals(right, null);
			}

			if (ReferenceEquals(right, null))
			{
				return false;
			}

			// Brush and Pen don't overload ==, so foreground, background and border match only
			// when they are the same instances. Two separate brushes of the same color are
			// therefore unequal.
			return
				left.Foreground == right.Foreground &&
				left.Background == right.Background &&
				left.Border == right.Border &&
				left.Underline == right.Underline;
		}

		public static bool operator !=(TextFormatDefinition left, TextFormatDefinition right)
		{
			return !(left == right);
		}
	}
}
