/*
 * User control with two dependency properties: CloudAppsTabContent holds any content, and
 * ViewModel is tied to the control's own DataContext. A two-way binding set up in the constructor
 * links ViewModel and DataContext, so assigning either one updates the other.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;

namespace Telerik.BlackDragon.Client.CloudProjects.Views
{
    public partial class CloudAppsTabControl : UserControl
    {
        #region CloudAppsTabContentProperty Dependency Property
        ///<summary>
        ///CloudAppsTabContent Dependency Property
        ///</summary>
        public static readonly DependencyProperty CloudAppsTabContentProperty =
            DependencyProperty.Register("CloudAppsTabContent", typeof(object), typeof(CloudAppsTabControl));

        /// <summary>
        /// Reads and writes CloudAppsTabContentProperty, so the wrapper and bound values stay the same.
        /// </summary>
        public object CloudAppsTabContent
        {
            get { return this.GetValue(CloudAppsTabContentProperty); }
            set { this.SetValue(CloudAppsTabContentProperty, value); }
        }
        #endregion
    
        #region ViewModelProperty Dependency Property
        ///<summary>
        ///ViewModel Dependency Property
        ///</summary>
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel", typeof(object), typeof(CloudAppsTabControl));

        public object ViewModel
        {
            get { return this.GetValue(ViewModelProperty); }
            set { this.SetValue(ViewModelProperty, value); }
        }
        #endregion
    
        public CloudAppsTabControl() 
        {
            // The binding is set before InitializeComponent, so the ViewModel mirror of
            // DataContext is already in place while the XAML content loads. Because Source is the
            // control itself, the path reads this control's own DataContext.
            this.SetBinding(ViewModelProperty, new Binding("DataContext") {Source = this, Mode = BindingMode.TwoWay});
            this.InitializeComponent();
        }
    }
}
