/*
 * Measures text widths, line heights and baseline offsets for the code editor, and finds where a
 * run of text should be split to fit a given width. Every glyph is measured once, at a fixed base
 * font size of 100, in a per-thread TextBlock. The result is cached by character, family, weight
 * and style, and scaled to the requested size on return. Monospaced text is priced as a count of
 * characters times one glyph width. Other text is summed glyph by glyph, plus a per-pair kerning
 * correction. The pair list is read lazily from a resource file and each pair's value is filled in
 * on first use. All static caches share one lock.
 */
using System.IO;
using System.Text;
using Telerik.Windows.Documents.Code.Text;
using Telerik.Windows.Documents.Code.Text.DataStructures;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System;
using System.Windows.Media;
using Telerik.Windows.Controls.CodeEditor.Utilities;


namespace Telerik.Windows.Controls.CodeEditor.Measurement
{
    static class RadTextMeasurer
    {
        /// <summary>
        /// Text laid out once per font family to read the ratio of its baseline offset to its
        /// height.
        /// </summary>
        private static readonly string BASELINE_STRING = "’'`\"\\@#$%^&*()+=-_/|:].,!~abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ1234567890";
        /// <summary>
        /// Every glyph is measured at this size, and results are multiplied by FontSize /
        /// BASE_FONT_SIZE; a requested size of 16 scales by 0.16.
        /// </summary>
        private static readonly int BASE_FONT_SIZE = 100;
        private static readonly string LINE_HEIGHT_MEASURE_STRING = "X";
        /// <summary>
        /// Keyed by the character followed by family source, weight and style, so the same glyph in
        /// bold and in normal weight gets separate entries.
        /// </summary>
        private static readonly Dictionary<string, Size> letterSizeCache = new Dictionary<string, Size>();
        private static readonly Dictionary<string, double> fontBaseLineOffsetCache = new Dictionary<string, double>();
        /// <summary>
        /// Outer key is family, weight and style. The inner map holds kerning pairs, where NaN
        /// means listed but not yet measured.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, double>> fontsKerningTable = new Dictionary<string, Dictionary<string, double>>();

        /// <summary>
        /// Each thread gets its own TextBlock, because WPF elements are bound to the thread that
        /// created them. The static caches, by contrast, are shared across threads and guarded by cacheLock.
        /// </summary>
        [ThreadStatic]
        private static TextBlock measureBlock;

        /// <summary>
        /// Guards all three caches. It is also held while the shared measuring block is being
        /// driven, so each measurement runs to completion before its value is stored.
        /// </summary>
        private static readonly object cacheLock = new object();

        /// <summary>
        /// Created lazily per thread with the base font size fixed. Callers must apply family,
        /// weight and style before reading a width.
        /// </summary>
        private static TextBlock MeasureBlock
        {
            get
            {
                if (measureBlock == null)
                {
                    measureBlock = new TextBlock();
                    measureBlock.FontSize = RadTextMeasurer.BASE_FONT_SIZE;
                }
                return RadTextMeasurer.measureBlock;
            }
        }

        static RadTextMeasurer()
        {
        }

        private static void ApplyBlockSettings(FontProperties fontProperties)
        {
            RadTextMeasurer.MeasureBlock.FontWeight = fontProperties.FontWeight;
            RadTextMeasurer.MeasureBlock.FontFamily = fontProperties.FontFamily;
            RadTextMeasurer.MeasureBlock.FontStyle = fontProperties.FontStyle;
        }

        /// <summary>
        /// Returns the glyph's size at the base font size. A line break is measured as "X", so it
        /// still yields a line height. A tab is measured as a space and widened by TabSize after
        /// the cache lookup, so the cache never holds tab-specific widths. For example, a space
        /// width of 55 with TabSize 4 gives a tab width of 220.
        /// </summary>
        private static Size GetSymbolSize(char symbol, FontProperties fontProperties)
        {
            if (symbol == LineBreak.NewLine)
            {
                symbol = LINE_HEIGHT_MEASURE_STRING[0];
            }

            bool isTabulation = symbol == '\t';
            if (isTabulation)
            {
                symbol = ' ';
            }

            Size symbolSize;
            StringBuilder keyBuilder = new StringBuilder();
            keyBuilder.Append(symbol);
            keyBuilder.Append(fontProperties.FontFamily.Source);
            keyBuilder.Append(fontProperties.FontWeight);
            keyBuilder.Append(fontProperties.FontStyle);
            string key = keyBuilder.ToString();
            lock (RadTextMeasurer.cacheLock)
            {
                if (!RadTextMeasurer.letterSizeCache.TryGetValue(key, out symbolSize))
                {
                    RadTextMeasurer.MeasureBlock.Text = symbol.ToString();
                    RadTextMeasurer.ApplyBlockSettings(fontProperties);
                    // Text is assigned before the font settings; both are in place before the
                    // width is read, so the order does not affect the result.
                    symbolSize = new Size(RadTextMeasurer.MeasureBlock.GetWidth(), RadTextMeasurer.MeasureBlock.GetHeight());
                    RadTextMeasurer.letterSizeCache[key] = symbolSize;
                }
            }

            if (isTabulation)
            {
                symbolSize = new Size(symbolSize.Width * fontProperties.TabSize, symbolSize.Height);
            }

            return symbolSize;
        }

        /// <summary>
        /// Caches a ratio rather than an absolute offset, so one entry serves every font size.
        /// Measure multiplies it by the scaled line height. The block here is a fresh TextBlock
        /// with only the family set.
        /// </summary>
        private static double GetBaseLineOffset(string fontFamily)
        {
            double ratio;
            lock (RadTextMeasurer.cacheLock)
            {
                if (!RadTextMeasurer.fontBaseLineOffsetCache.TryGetValue(fontFamily, out ratio))
                {
                    TextBlock block = new TextBlock();
                    block.FontFamily = new FontFamily(fontFamily);
                    block.Text = RadTextMeasurer.BASELINE_STRING;
                    ratio = block.GetBaselineOffset() / block.GetHeight();
                    RadTextMeasurer.fontBaseLineOffsetCache[fontFamily] = ratio;
                }
            }

            return ratio;
        }

        /// <summary>
        /// Builds the resource name from the family, plus the weight unless it is Normal, plus
        /// "Italic" for italic style, with a ".ker" extension. Each non-empty line of the file is
        /// one pair key, and each starts as NaN so the real value is computed on demand.
        /// </summary>
        private static Dictionary<string, double> FillFontKerningTable(FontProperties fontProperties)
        {
            Dictionary<string, double> dictionaryResult = new Dictionary<string, double>();

            string fontMetaFileName = fontProperties.FontFamily.Source + (fontProperties.FontWeight != FontWeights.Normal ? fontProperties.FontWeight.ToString() : string.Empty) + (fontProperties.FontStyle == FontStyles.Italic ? fontProperties.FontStyle.ToString() : string.Empty) + ".ker";

            StreamReader fileStream = new StreamReader(TelerikUIHelper.GetResourceStream("FontsMetaInfo/" + fontMetaFileName));
            if (fileStream != null)
            {
                string[] content = fileStream.ReadToEnd().Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < content.Length; i++)
                {
                    dictionaryResult[content[i]] = double.NaN;
                }
            }

            return dictionaryResult;
        }

        /// <summary>
        /// Kerning is the difference between the pair's joint width and the sum of its two single
        /// widths. With single widths of 50 and 50 and a joint width of 95, the result is -5, so
        /// the pair sits closer than two separate glyphs would.
        /// </summary>
        private static double CalculateKerning(string pair, FontProperties fontProperties)
        {
            RadTextMeasurer.ApplyBlockSettings(fontProperties);
            RadTextMeasurer.MeasureBlock.Text = pair[0].ToString();
            double widthFirstLetter = RadTextMeasurer.MeasureBlock.GetWidth();

            RadTextMeasurer.MeasureBlock.Text = pair[1].ToString();
            double widthSecondLetter = RadTextMeasurer.MeasureBlock.GetWidth();

            RadTextMeasurer.MeasureBlock.Text = pair;
            double fullWidth = RadTextMeasurer.MeasureBlock.GetWidth();

            double kerning = fullWidth - (widthFirstLetter + widthSecondLetter);
            return kerning;
        }

        /// <summary>
        /// Returns 0 when the family has no kerning or the pair is not listed. Otherwise it returns
        /// the pair's correction at base size, measuring it once and storing it over the NaN
        /// placeholder. The table file is loaded on first use for each family, weight and style
        /// combination.
        /// </summary>
        private static double GetPairWidthKerningError(string pair, FontProperties fontProperties)
        {
            string fontName = fontProperties.FontFamily.Source;
            if (!FontManager.HasKerning(fontName))
            {
                return 0;
            }

            StringBuilder keyBuilder = new StringBuilder();
            keyBuilder.Append(fontProperties.FontFamily.Source);
            keyBuilder.Append(fontProperties.FontWeight);
            keyBuilder.Append(fontProperties.FontStyle);
            string key = keyBuilder.ToString();
            lock (RadTextMeasurer.cacheLock)
            {
                Dictionary<string, double> fontDictionary;
                if (!RadTextMeasurer.fontsKerningTable.TryGetValue(key, out fontDictionary))
                {
                    fontDictionary = RadTextMeasurer.FillFontKerningTable(fontProperties);
                    RadTextMeasurer.fontsKerningTable[key] = fontDictionary;
                }

                double widthKerning;
                if (fontDictionary.TryGetValue(pair, out widthKerning))
                {
                    if (double.IsNaN(widthKerning))
                    {
                        widthKerning = CalculateKerning(pair, fontProperties);
                        fontDictionary[pair] = widthKerning;
                    }

                    return widthKerning;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Measures "X" to get the height and baseline of a line while reporting zero width. Empty
        /// text is measured the same way.
        /// </summary>
        public static TextMeasurementInfo MeasureLineHeight(FontProperties fontProperties)
        {
            TextMeasurementInfo info = RadTextMeasurer.Measure(RadTextMeasurer.LINE_HEIGHT_MEASURE_STRING, fontProperties);
            info.Size = new Size(0, info.Size.Height);
            return info;
        }

        public static TextMeasurementInfo Measure(string text, FontProperties fontProperties)
        {
            return RadTextMeasurer.Measure(RopeBuilder.CreateRope(text), fontProperties);
        }

        /// <summary>
        /// Counts tab characters so the monospaced path can price tabs and ordinary characters
        /// separately.
        /// </summary>
        private static int GetTabsCount(IRope text)
        {
            int count = 0;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\t')
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Any character in the Unicode category OtherLetter (for example CJK ideographs) may be
        /// wider than the monospaced cell, so its presence forces the per-character path.
        /// </summary>
        private static bool ContainsIMESymbols(IRope text)
        {
            for (int i = 0; i < text.Length; i++)
            {
                if (char.GetUnicodeCategory(text[i]) == UnicodeCategory.OtherLetter)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Width is summed at base size and scaled once at the end. In the monospaced path, with an
        /// "X" width of 55, a tab width of 220 and text "a\tb", the sum is 220 + 2*55 = 330, which
        /// becomes 52.8 at font size 16.
        /// </summary>
        public static TextMeasurementInfo Measure(IRope text, FontProperties fontProperties)
        {
            if (text.Length == 0)
            {
                return RadTextMeasurer.MeasureLineHeight(fontProperties);
            }

            Size size = new Size(0, 0);
            double width = 0;
            // Only the monospaced path uses the shortcut of one glyph width times a character
            // count; it measures two symbols instead of one per character.
            if (fontProperties.IsMonospaced && !ContainsIMESymbols(text))
            {
                Size tabSymbolSize = RadTextMeasurer.GetSymbolSize('\t', fontProperties);
                double tabSymbolWidth = tabSymbolSize.Width;
                size = RadTextMeasurer.GetSymbolSize('X', fontProperties);
                int tabsCount = GetTabsCount(text);
                width = tabsCount * tabSymbolWidth + (text.Length - tabsCount) * size.Width;
            }
            else
            {
                // Each character adds its own width plus the kerning correction between it and the
                // next character, so the last character adds no kerning.
                for (int i = 0; i < text.Length; i++)
                {

                    if (i + 1 < text.Length)
                    {
                        string pair = text[i].ToString() + text[i + 1].ToString();
                        double widthKerning = RadTextMeasurer.GetPairWidthKerningError(pair, fontProperties);
                        width += widthKerning;
                    }

                    size = RadTextMeasurer.GetSymbolSize(text[i], fontProperties);
                    width += size.Width;
                }
            }

            Size resultSize = new Size();
            resultSize.Width = width * (fontProperties.FontSize / BASE_FONT_SIZE);
            // Height comes from the last symbol measured: "X" in the monospaced path, or the final
            // character otherwise.
            resultSize.Height = size.Height * (fontProperties.FontSize / BASE_FONT_SIZE);

            TextMeasurementInfo info = new TextMeasurementInfo();
            info.Size = resultSize;
            info.BaselineOffset = GetBaseLineOffset(fontProperties.FontFamily.Source) * info.Size.Height;

            return info;
        }

        /// <summary>
        /// Returns how many leading characters fit in availableWidth, rounding to the nearest
        /// character boundary: a character counts when at least half of it fits. Empty text or a
        /// non-positive width yields 0. The result is always clamped to the range 0 to text.Length.
        /// </summary>
        public static int SearchSplitIndex(IRope text, FontProperties fontProperties, double availableWidth)
        {
            if (text.Length == 0 || availableWidth <= 0)
            {
                return 0;
            }

            int result = 0;

            double measuredWidth = 0;
            if (fontProperties.IsMonospaced && !ContainsIMESymbols(text))
            {
                // These widths are already scaled to the requested font size, unlike the base-size
                // values used in the other branch.
                Size tabSymbolSize = RadTextMeasurer.Measure("\t", fontProperties).Size;
                double tabSymbolWidth = tabSymbolSize.Width;
                double symbolWidth = RadTextMeasurer.Measure("X", fontProperties).Size.Width;

                double current = 0;
                for (int i = 0; i < text.Length; i++)
                {
                    if (text[i] == '\t')
                    {
                        current = tabSymbolWidth;
                    }
                    else
                    {
                        current = symbolWidth;
                    }

                    // Stops at the first character whose full width would overflow. Characters
                    // before it are counted in result.
                    if (measuredWidth + current > availableWidth)
                    {
                        break;
                    }

                    measuredWidth += current;
                    result++;
                }

                // Adds the overflowing character when at least half of it still fits. With 8-pixel
                // characters and 20 available, two fit (16), and 16 + 4 <= 20 counts a third. When
                // every character fits, this can exceed the length, and the clamp below corrects
                // it.
                if (measuredWidth < availableWidth && measuredWidth + current / 2 <= availableWidth)
                {
                    result++;
                }
            }
            else
            {
                result = text.Length;
                // Converts the available width to base-size units instead of scaling every glyph,
                // so the comparison below uses unscaled widths.
                double neededWidth = availableWidth * (BASE_FONT_SIZE / fontProperties.FontSize);
                Size size = new Size(0, 0);
                double width = 0;
                double widthKerning = 0;
                for (int i = 0; i < text.Length; i++)
                {

                    if (i + 1 < text.Length)
                    {
                        string pair = text[i].ToString() + text[i + 1].ToString();
                        widthKerning = RadTextMeasurer.GetPairWidthKerningError(pair, fontProperties);
                        width += widthKerning;
                    }

                    size = RadTextMeasurer.GetSymbolSize(text[i], fontProperties);
                    width += size.Width;

                    // On overflow, the split falls before character i when its midpoint lies
                    // beyond the limit, and after it otherwise. If nothing overflows, result stays
                    // at text.Length.
                    if (neededWidth < width)
                    {
                        if (width - size.Width / 2 > neededWidth)
                        {
                            result = i;
                        }
                        else
                        {
                            result = i + 1;
                        }

                        break;
                    }
                }
            }

            result = Math.Max(Math.Min(result, text.Length), 0);
            return result;
        }
    }

    /// <summary>
    /// Result of a measurement: the scaled size plus the baseline's distance from the top, both in
    /// device-independent units.
    /// </summary>
    public class TextMeasurementInfo
    {
        public Size Size { get; set; }

        public double BaselineOffset { get; set; }

        public static readonly TextMeasurementInfo Empty = new TextMeasurementInfo();
    }

    /// <summary>
    /// Identifies a font setup for measuring. The shorter constructors chain down to the full one,
    /// defaulting to size 16, Normal weight and style, not monospaced, and a tab size of 1.
    /// </summary>
    public struct FontProperties
    {
        public FontFamily FontFamily { get; set; }

        public double FontSize { get; set; }

        public FontWeight FontWeight { get; set; }

        public FontStyle FontStyle { get; set; }

        public bool IsMonospaced { get; set; }

        public int TabSize { get; set; }

        public FontProperties(double fontSize)
          : this(new FontFamily("Consolas"), fontSize)
        {
        }

        public FontProperties(FontFamily fontFamily)
          : this(fontFamily, 16)
        {
        }

        public FontProperties(FontFamily fontFamily, double fontSize)
          : this(fontFamily, fontSize, FontWeights.Normal, FontStyles.Normal, false)
        {
        }

        public FontProperties(FontFamily fontFamily, double fontSize, FontWeight fontWeight, FontStyle fontStyle, bool isMonospaced, int tabSize = 1) : this()
        {
            this.FontFamily = fontFamily;
            this.FontSize = fontSize;
            this.FontWeight = fontWeight;
            this.FontStyle = fontStyle;
            this.IsMonospaced = isMonospaced;
            this.TabSize = tabSize;
        }

        public override bool Equals(object obj)
        {
            // Equality compares the family by its Source string rather than by instance, along
            // with every other property.
            return obj is FontProperties && this == (FontProperties)obj;
        }

        public static bool operator ==(FontProperties left, FontProperties right)
        {
            return left.FontFamily.Source == right.FontFamily.Source &&
                   left.FontSize == right.FontSize &&
                   left.FontWeight == right.FontWeight &&
                   left.FontStyle == right.FontStyle &&
                   left.IsMonospaced == right.IsMonospaced &&
                   left.TabSize == right.TabSize;
        }

        public override int GetHashCode()
        {
            return this.FontFamily.GetHashCode() ^
                   this.FontSize.GetHashCode() ^
                   this.FontWeight.GetHashCode() ^
                   this.FontStyle.GetHashCode() ^
                   this.IsMonospaced.GetHashCode() ^
                   this.TabSize.GetHashCode();
        }

        public static bool operator !=(FontProperties left, FontProperties right)
        {
            return !(left == right);
        }
    }
}
