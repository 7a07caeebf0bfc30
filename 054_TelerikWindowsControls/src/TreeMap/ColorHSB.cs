/*
 * Stores a color as alpha, hue, saturation and brightness, and converts it to and from an RGB
 * Color. Reading Color, or converting implicitly to Color, runs ConvertHSBtoRGB on the current
 * fields. Setting Color, or building from a Color, runs ConvertRGBtoHSB, which overwrites all four
 * fields. Multiply returns a new instance and leaves its inputs unchanged.
 */
namespace Telerik.Windows.Controls.TreeMap
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Media;
    
    internal sealed class ColorHSB
    {
        private const double DefaultAlpha = 1.0;

        /// <summary>
        /// ConvertHSBtoRGB chooses one entry by the hue's 60-degree sector. It uses only the
        /// entry's R, G and B bytes, as indexes into its four-element array of candidate values.
        /// </summary>
        private static readonly Color[] mapping = new Color[6]
        {
            Color.FromArgb(0, 0, 3, 1),
            Color.FromArgb(0, 2, 0, 1),
            Color.FromArgb(0, 1, 0, 3),
            Color.FromArgb(0, 1, 2, 0),
            Color.FromArgb(0, 3, 1, 0),
            Color.FromArgb(0, 0, 1, 2)
        };

        [Description("Initializes a new instance of the ColorHSB class.")]
        public ColorHSB()
        {
            // Only this constructor defaults alpha to fully opaque. H, S and B stay 0, which
            // converts to opaque black.
            this.A = DefaultAlpha;
        }

        [Description("Initializes a new instance of the ColorHSB class.")]
        public ColorHSB(double alpha, double hue, double saturation, double brightness)
        {
            this.A = alpha;
            this.H = hue;
            this.S = saturation;
            this.B = brightness;
        }

        [Description("Initializes a new instance of the ColorHSB class.")]
        public ColorHSB(Color rgbColor)
        {
            // Alpha here comes from the color's own alpha channel, scaled to [0, 1], not from
            // DefaultAlpha.
            this.ConvertRGBtoHSB(rgbColor);
        }

        [Description("Gets or sets the Alpha in the range [0, 1].")]
        public double A { get; set; }

        [Description("Gets or sets the Hue in the range [0, 360].")]
        public double H { get; set; }

        [Description("Gets or sets the Saturation in the range [0, 1].")]
        public double S { get; set; }

        [Description("Gets or sets the Brightness in the range [0, 1].")]
        public double B { get; set; }

        [Description("Gets or sets the color in RGB.")]
        public Color Color
        {
            get
            {
                return this.ConvertHSBtoRGB();
            }

            set
            {
                this.ConvertRGBtoHSB(value);
            }
        }

        [Description("Modifies the specified color with given values.")]
        public static ColorHSB Multiply(ColorHSB color, ColorHSB factor)
        {
            // Hue is shifted by the factor's hue rather than multiplied. Adding 360 before the
            // modulo keeps a sum between -360 and 0 non-negative; for example, 10 + -30 gives 340.
            double hue = (color.H + factor.H + 360.0) % 360.0;

            return new ColorHSB(
                            Math.Max(0, Math.Min(1, color.A * factor.A)),
                            hue,
                            Math.Max(0, Math.Min(1, color.S * factor.S)),
                            Math.Max(0, Math.Min(1, color.B * factor.B)));
        }

        [Description("Creates a ColorHSB from the parameters given.")]
        public static ColorHSB FromAHSB(double alpha, double hue, double saturation, double brightness)
        {
            return new ColorHSB(alpha, hue, saturation, brightness);
        }

        [Description("Performs an implicit conversion from ColorHSB to Color.")]
        public static implicit operator Color(ColorHSB color)
        {
            return color.ConvertHSBtoRGB();
        }

        [Description("Performs an implicit conversion from Color to ColorHSB.")]
        public static implicit operator ColorHSB(Color color)
        {
            return new ColorHSB(color);
        }

        private static double EvaluateSaturation(int min, int max)
        {
            if (max == 0)
            {
                return 0.0;
            }

            return 1.0 - (double)min / max;
        }

        private static double EvaluateHue(int min, int max, int[] colors)
        {
            // Grays, where all components are equal, get hue 0, which also avoids a zero distance
            // below.
            if (min == max)
            {
                return 0.0;
            }

            double distance = max - min;

            // The largest component picks the sector: red gives 300 to 360 or 0 to 60, green 60 to
            // 180, and blue 180 to 300. For example, (255, 0, 128) gives 60 * -128 / 255 + 360 ≈
            // 329.9.
            if (max == colors[0])
            {
                return (60 * (colors[1] - colors[2]) / distance + 360) % 360;
            }
            else if (max == colors[1])
            {
                return 60 * (colors[2] - colors[0]) / distance + 120;
            }
            else
            {
                return 60 * (colors[0] - colors[1]) / distance + 240;
            }
        }

        private void ConvertRGBtoHSB(Color value)
        {
            int[] rgbComponents = new int[] { value.R, value.G, value.B };

            int min = rgbComponents.Min();
            int max = rgbComponents.Max();

            // Each field is taken from the 0-255 bytes divided by 255, and brightness is the
            // largest of R, G and B.
            this.A = (double)value.A / byte.MaxValue;
            this.H = EvaluateHue(min, max, rgbComponents);
            this.S = EvaluateSaturation(min, max);
            this.B = (double)max / byte.MaxValue;
        }

        private Color ConvertHSBtoRGB()
        {
            // hi is the 60-degree hue sector and f is the fraction within it. H = 360 wraps to
            // sector 0, and H = 150 gives hi 2 and f 0.5.
            int hi = (int)Math.Floor(this.H / 60) % 6;
            double f = this.H % 60 / 60;

            // The four candidates are B, and B reduced by S, by f·S and by (1 − f)·S. The sector's
            // mapping entry assigns one of them to each channel, and the byte casts truncate.
            double[] rgb = new[]
            {
                this.B,
                this.B * (1 - this.S),
                this.B * (1 - (f * this.S)),
                this.B * (1 - ((1 - f) * this.S))
            };

            Color map = mapping[hi];

            return Color.FromArgb(
                            (byte)(this.A * byte.MaxValue),
                            (byte)((rgb[map.R] * byte.MaxValue)),
                            (byte)((rgb[map.G] * byte.MaxValue)),
                            (byte)((rgb[map.B] * byte.MaxValue)));
        }
    }
}
