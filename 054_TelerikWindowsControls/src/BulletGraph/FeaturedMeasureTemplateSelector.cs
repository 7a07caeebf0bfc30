/*
 * Picks the bar template for BarFeaturedMeasure items and the ellipse template for other
 * FeaturedMeasure items. This matches the choice FeaturedMeasure.Create makes based on whether the
 * range contains 0.
 */
namespace Telerik.Windows.Controls.BulletGraph
{
    using System.Windows;
    using System.Windows.Controls;

    public class FeaturedMeasureTemplateSelector : DataTemplateSelector
    {
        #region .ctors and Fields

        private DataTemplate barTemplate;
        private DataTemplate ellipseTemplate;

        #endregion

        #region Properties

        public DataTemplate EllipseTemplate
        {
            get
            {
                return this.ellipseTemplate;
            }
            set
            {
                this.ellipseTemplate = value;
                // Templates are sealed on assignment, making them read-only before any selection
                // uses them.
                if (this.ellipseTemplate != null && !this.ellipseTemplate.IsSealed)
                {
                    this.ellipseTemplate.Seal();
                }
            }
        }

        public DataTemplate BarTemplate
        {
            get
            {
                return this.barTemplate;
            }
            set
            {
                this.barTemplate = value;
                if (this.barTemplate != null && !this.barTemplate.IsSealed)
                {
                    this.barTemplate.Seal();
                }
            }
        }
#endregion
        #region Public methods

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // BarFeaturedMeasure derives from FeaturedMeasure, so it must be tested first; any
            // other item yields null.
            if (item is BarFeaturedMeasure)
            {
                return this.BarTemplate;
            }
            else if (item is FeaturedMeasure)
            {
                return this.EllipseTemplate;
            }

            return null;
        }

        #endregion
    }
}
