namespace Telerik.Windows.Controls.Sparklines
{
    using System;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;

    /// <summary>
    /// Represents a converter that converts a sizable rectangle to a <see cref="RectangleGeometry"/> object.
    /// </summary>
    public class RectToRectangleGeometryConverter : IValueConverter
    {
        /// <summary>
        /// Modifies the source data before passing it to the target for display in the UI.
        /// </summary>
        /// <param name="value">The source data being passed to the target.</param>
        /// <param name="targetType">The <see cref="Type"/> of data expected by the target dependency property.</param>
        /// <param name="parameter">An optional parameter dependency property.</param>
        /// <param name="culture">The culture of the conversion.</param>
        /// <returns>
        /// Returns a <see cref="RectangleGeometry"/> object, if the input is a correct <see cref="Rect"/> value; otherwise, NULL.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A value that is not a Rect (including null) makes the cast throw, and the converter
            // then returns null so the binding gets no geometry.
            try
            {
                var rect = (Rect)value;
                // An empty Rect also gives null, so no clip or shape is built from it.
                if (rect == Rect.Empty)
                {
                    return null;
                }

                return new RectangleGeometry { Rect = rect };
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Not implemented.
        /// </summary>
        /// <param name="value">Not used.</param>
        /// <param name="targetType">Not used.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">Not used.</param>
        /// <returns>Not used.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Represents a converter that converts a <see cref="PointCollection"/> object to its clone.
    /// </summary>
    public class PointCollectionCloneConverter : IValueConverter
    {
        /// <summary>
        /// Modifies the source data before passing it to the target for display in the UI.
        /// </summary>
        /// <param name="value">The source data being passed to the target.</param>
        /// <param name="targetType">The <see cref="Type"/> of data expected by the target dependency property.</param>
        /// <param name="parameter">An optional parameter dependency property.</param>
        /// <param name="culture">The culture of the conversion.</param>
        /// <returns>
        /// Returns a <see cref="PointCollection"/> object, if the input is a correct <see cref="PointCollection"/> value; otherwise, NULL.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A clone is returned so the target gets its own collection, separate from the source.
            var points = value as PointCollection;
            if (points != null)
            {
                return points.Clone();
            }

            return null;
        }

        /// <summary>
        /// Not implemented.
        /// </summary>
        /// <param name="value">Not used.</param>
        /// <param name="targetType">Not used.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">Not used.</param>
        /// <returns>Not used.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// RectToRectangleGeometryConveter class is obsolete. You should use RectToRectangleGeometryConverter instead.
    /// </summary>
    [Obsolete("Please, use RectToRectangleGeometryConverter class instead")]
    public class RectToRectangleGeometryConveter : RectToRectangleGeometryConverter
    {
    }
}
