/*
 * Holds the inputs for one shape-file read: the shape and DBF streams, the string encoding, the
 * DBF fields to read, a coordinate converter and the point template.
 */
using System.IO;
using System.Text;
using System.Windows;

namespace Telerik.Windows.Controls.Map
{
    public class ShapeFileReaderParameters
    {
        public Stream ShapeStream { get; set; }

        public Stream DbfStream { get; set; }

        public Encoding Encoding { get; set; }

        public ExtendedPropertySet ExtendedPropertySet { get; set; }

        public ICoordinateConverter CoordinateConverter { get; set; }

        public DataTemplate PointDataTemplate { get; set; }
    }
}
