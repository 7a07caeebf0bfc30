namespace Telerik.Windows.Controls.Map
{
    using System.Windows.Media;

    /// <summary>
    /// Reads path markup ("M 0,0 L 10,10 Z") into a geometry.
    /// </summary>
    internal class StringToPathGeometryConverter
    {
        public Geometry Convert(string path)
        {
            return Geometry.Parse(path);
        }
    }
}
