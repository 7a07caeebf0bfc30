/*
 * Captures a Control's text formatting at construction; CopyPropertiesTo applies that snapshot to
 * a RadTextBlock so its text matches the control.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telerik.Windows.Controls.CodeEditor.UI.TextRendering
{
    internal class TextProperties
    {
        internal Brush Foreground;
        internal FlowDirection FlowDirection;
        internal double FontSize;
        internal Typeface Typeface;
        internal System.Globalization.CultureInfo Culture;
        internal FontStretch FontStretch;
        internal FontStyle FontStyle;
        internal FontWeight FontWeight;
        internal FontFamily FontFamily;
        internal bool UseLayoutRounding;

        public TextProperties( Control control )
        {
            this.Foreground = control.Foreground;
            this.FlowDirection = control.FlowDirection;
            this.FontSize = control.FontSize;
            // Converts the control's Language into a specific CultureInfo for text shaping.
            this.Culture = control.Language.GetSpecificCulture();
            this.FontFamily = control.FontFamily;
            this.FontStyle = control.FontStyle;
            this.FontWeight = control.FontWeight;
            this.FontStretch = control.FontStretch;
            this.Typeface = new Typeface( control.FontFamily, control.FontStyle, control.FontWeight, control.FontStretch );
            this.UseLayoutRounding = control.UseLayoutRounding;
        }

        /// <summary>
        /// Later changes to the control are not reflected; a new snapshot is needed. Each
        /// RadTextBlock setter ignores equal values, so copying unchanged settings does not
        /// invalidate it. FlowDirection goes through RadTextBlock's own property, which sets its
        /// private field.
        /// </summary>
        public void CopyPropertiesTo( RadTextBlock textBlock )
        {
            textBlock.UseLayoutRounding = this.UseLayoutRounding;
            textBlock.Culture = this.Culture;
            textBlock.FontSize = this.FontSize;
            textBlock.Foreground = this.Foreground;
            textBlock.FlowDirection = this.FlowDirection;
            // Takes the family from the typeface, which was built from control.FontFamily.
            textBlock.FontFamily = this.Typeface.FontFamily;
            textBlock.FontStretch = this.FontStretch;
            textBlock.FontStyle = this.FontStyle;
            textBlock.FontWeight = this.FontWeight;
        }
    }
}
