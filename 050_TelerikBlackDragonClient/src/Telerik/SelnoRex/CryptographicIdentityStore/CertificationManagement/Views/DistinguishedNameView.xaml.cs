using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using Telerik.BlackDragon.Client.UI;

namespace Telerik.SelnoRex.CryptographicIdentityStore.CertificationManagement.Views
{
    /// <summary>
    /// Interaction logic for DistinguishedNameView.xaml
    /// </summary>
    public partial class DistinguishedNameView : UserControl
    {
        /// <summary>
        /// The countries to choose from: the regions the system knows, by their ISO code.
        /// </summary>
        public static readonly IEnumerable<Country> Countries = CultureInfo.GetCultures(CultureTypes.SpecificCultures)
            .Select(RegionOf)
            .Where(region => region != null)
            .GroupBy(region => region.TwoLetterISORegionName)
            .Select(regions => new Country { Name = regions.First().EnglishName, Code = regions.Key })
            .OrderBy(country => country.Name)
            .ToList();

        private static RegionInfo RegionOf(CultureInfo culture)
        {
            try
            {
                return new RegionInfo(culture.Name);
            }
            catch (System.ArgumentException)
            {
                // A culture of a wider area (such as "es-419") names no single country.
                return null;
            }
        }

        /// <summary>
        /// The control holds no logic beyond loading its XAML layout.
        /// </summary>
        public DistinguishedNameView()
        {
            InitializeComponent();
        }
    }
}
