using System;
using System.Windows;
using System.Windows.Media;
using Telerik.Windows.Controls.CodeEditor.UI.Layers.UnderlineDecorations;

namespace Telerik.Windows.Controls.CodeEditor.UI
{
    /// <summary>
    /// Presents an underlineo of a code line. The <see cref="Underline"/> may be simple of complex. A complex <see cref="Underline"/> uses an <see cref="IUnderlineDecoration"/> to create it.
    /// </summary>
    public class Underline
    {
        /// <summary>
        /// A <see cref="Underline"/> instance that does not underline the code line.
        /// </summary>
        public static readonly Underline None = new Underline();

        /// <summary>
        /// Gets the brush that will be used to draw the underline.
        /// </summary>
        public Brush Brush { get; private set; }

        /// <summary>
        /// Gets the <see cref="IUnderlineDecoration" /> instance that will be used to create the underline.
        /// </summary>
        public IUnderlineDecoration Decoration { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Underline"/> class.
        /// </summary>
        public Underline()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Underline"/> class.
        /// </summary>
        /// <param name="brush">The brush that will be used to draw the underline.</param>
        /// <param name="decoration">The <see cref="IUnderlineDecoration" /> instance that will be used to create the underline.</param>
        public Underline(Brush brush, IUnderlineDecoration decoration)
        {
            this.Brush = brush;
            this.Decoration = decoration;
        }

        /// <summary>
        /// Creates the <see cref="FrameworkElement" /> that represents the undersline.
        /// </summary>
        /// <param name="rect">The rectangle invalidated by the layer.</param>
        /// <returns>A <see cref="FrameworkElement"/> that represents the underline of a code line, or null if not applicable.</returns>
        public FrameworkElement CreateUnderline(Rect rect)
        {
            // No decoration means no visual element; the brush alone draws nothing.
            if (this.Decoration == null)
            {
                return null;
            }

            // A missing brush falls back to a new black brush on each call.
            return this.Decoration.CreateUnderline(rect, this.Brush ?? new SolidColorBrush(Colors.Black));
        }

        /// <summary>
        /// Serves as a hash function for this type.
        /// </summary>
        /// <returns>A hash code for the current <see cref="Underline"/>.</returns>
        public override int GetHashCode()
        {
            // Fixed seed XORed with the parts that are set; Brush and Decoration both null gives
            // 10301.
            int result = 10301;
            if (this.Brush != null)
            {
                result ^= this.Brush.GetHashCode();
            }

            if (this.Decoration != null)
            {
                result ^= this.Decoration.GetHashCode();
            }

            return result;
        }

        /// <summary>
        /// Indicates whether this instance and a specified object are equal.
        /// </summary>
        /// <param name="obj">The object to compare.</param>
        /// <returns>True if <paramref name="obj" /> is this same instance; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            Underline other = obj as Underline;
            // This uses the overloaded operator, which returns true for null.
            if (other == null)
            {
                return false;
            }

            // Compares through object, so this is reference equality, not the member-wise ==
            // operator.
            return this == obj;
        }

        /// <summary>
        /// Compares two <see cref="Underline" /> objects. The result specifies whether the values of the two are equal.
        /// </summary>
        /// <param name="left">The first value to compare.</param>
        /// <param name="right">The second value to compare.</param>
        /// <returns>
        /// true if the left equals the right; otherwise, false.
        /// </returns>
        public static bool operator ==(Underline left, Underline right)
        {
            // Also covers both arguments being null.
            if (Object.ReferenceEquals(left, right))
            {
                return true;
            }

            // Casts to object so these null checks do not recurse into this operator.
            if ((object)left == null)
            {
                return ((object)right == null);
            }

            if ((object)right == null)
            {
                return false;
            }

            // Brush and Decoration are compared by reference unless their own types overload ==.
            return
                left.Brush == right.Brush &&
                left.Decoration == right.Decoration;
        }

        /// <summary>
        /// Compares two <see cref="Underline" /> objects. The result specifies whether the values of the two are unequal.
        /// </summary>
        /// <param name="left">The first value to compare.</param>
        /// <param name="right">The second value to compare.</param>
        /// <returns>
        /// true if the left does not equal the right; otherwise, false.
        /// </returns>
        public static bool operator !=(Underline left, Underline right)
        {
            return !(left == right);
        }
    }
}
