namespace Telerik.BlackDragon.Client.Simulator.Views
{
    using System.ComponentModel.Composition;
    using System.Windows.Controls;
    using Telerik.BlackDragon.Client.Simulator.ViewModels;

    /// <summary>
    /// The contacts pane: the simulated address book, with the selected contact's editor.
    /// </summary>
    [Export]
    public partial class ContactsView : UserControl
    {
        [ImportingConstructor]
        public ContactsView(ContactsViewModel viewModel)
        {
            this.InitializeComponent();
            this.DataContext = viewModel;
        }
    }
}
