/*
 * Picks the color at an offset along a set of gradient stops by blending the two stops around that
 * offset; the extension method finds the stops and the ratio, and the helper blends each ARGB
 * channel.
 */
using System;
using System.Linq;
using System.Windows.Media;

namespace Telerik.Windows.Controls.TreeMap
{
    internal static class BrushExtensions
    {
        public static Color GetColorFromLinearGradientBrushOrDefault(this GradientStopCollection collection, double position)
        {
            // Null or empty input, like an offset outside the stops' range below, gives a default
            // Color.
            if (collection == null || collection.Count == 0)
            {
                return new Color();
            }

            /* we need to take gradient stop with smallest position greater than [position]. 
             * The stops may be provided in any order, so they are sorted by offset first.*/
            var orderedStopList = collection.OrderBy(stop => stop.Offset);

            if (orderedStopList.First().Offset > position || position > orderedStopList.Last().Offset)
            {
                return new Color();
            }

            double ratio = 0.0d;
            Color colorFirst = orderedStopList.First().Color;
            Color colorLast = orderedStopList.Last().Color;
            double offsetFirst = orderedStopList.First().Offset;

            // Example: red at 0, blue at 1, position 0.25: red becomes colorFirst, and blue ends
            // the loop with ratio 0.25. At exactly the last offset the loop never breaks, so ratio
            // stays 0 and the last color is returned.
            foreach (GradientStop stop in orderedStopList)
            {
                if (position < stop.Offset)
                {
                    colorLast = stop.Color;                    
                    ratio = (position - offsetFirst) / (stop.Offset - offsetFirst);
                    
                    break;
                }
                else
                {                    
                    colorFirst = stop.Color;
                    offsetFirst = stop.Offset;
                }
            }

            return BrushExtensions.GetColorBetween(colorFirst, colorLast, ratio);           
        }

        /// <summary>
        /// Convert.ToByte rounds each blended channel: in the example, red 191.25 gives 191 and
        /// blue 63.75 gives 64.
        /// </summary>
        private static Color GetColorBetween(Color startColor, Color endColor, double position)
        {
            byte a = Convert.ToByte(startColor.A + (double)(position * (endColor.A - startColor.A)));
            byte r = Convert.ToByte(startColor.R + (double)(position * (endColor.R - startColor.R)));
            byte g = Convert.ToByte(startColor.G + (double)(position * (endColor.G - startColor.G)));
            byte b = Convert.ToByte(startColor.B + (double)(position * (endColor.B - startColor.B)));

            Color newColor = Color.FromArgb(a, r, g, b);

            return newColor;
        }
    }
}
