/*
 * Shared preset decorations; their constructors are internal, so code outside the assembly obtains
 * instances only through these fields.
 */
using System.Windows.Media;

namespace Telerik.Windows.Controls.CodeEditor.UI.Layers.UnderlineDecorations
{
    public static class UnderlineDecorations
    {
        public static readonly NoneUnderlineDecoration None = new NoneUnderlineDecoration();
        public static readonly LineUnderlineDecoration Line = new LineUnderlineDecoration();
        public static readonly WaveUnderlineDecoration Wave = new WaveUnderlineDecoration();

        /// <summary>
        /// WPF dash values are multiples of the stroke thickness, so DashLine's 8, 4 at thickness 2
        /// draws 16-pixel dashes with 8-pixel gaps.
        /// </summary>
        public static readonly LineUnderlineDecoration DotLine =
            new LineUnderlineDecoration(new DoubleCollection { 2, 2 });

        public static readonly LineUnderlineDecoration DashLine =
            new LineUnderlineDecoration(new DoubleCollection { 8, 4 });

        public static readonly LineUnderlineDecoration DotDashLine =
            new LineUnderlineDecoration(new DoubleCollection { 2, 2, 8, 2 });

        public static readonly LineUnderlineDecoration DotDotDashLine =
            new LineUnderlineDecoration(new DoubleCollection { 2, 2, 2, 2, 8, 2 });
    }
}
