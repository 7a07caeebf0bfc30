/*
 * Registers a Contacts pane in the simulator for one project type. Its content is a lazily
 * imported ContactsView, which is created the first time Content is read.
 */
using System;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.Simulator.Views;

namespace Telerik.BlackDragon.Client.Simulator.Panes
{
    [SimulatorPaneExport("Contacts", Text = "Contacts", ToolTip = "Show/Hide Contacts", ImageUri = "contacts-icon.png")]
    [ProjectType("070bcb52-5a75-4f8c-a973-144af0eafcc9")]
    class ContactsPane : SimulatorPaneBase
    {
        [Import]
        public Lazy<ContactsView> ContactsView { get; set; }

        public override object Content
        {
            get
            {
                return ContactsView.Value;
            }
        }
    }
}
