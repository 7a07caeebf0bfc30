using System.Windows.Automation.Peers;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// Defines a <see cref="FrozenColumnsSplitter"/> AutomationPeer.
    /// </summary>
    public class FrozenColumnsSplitterAutomationPeer : FrameworkElementAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FrozenColumnsSplitterAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public FrozenColumnsSplitterAutomationPeer(FrozenColumnsSplitter owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Gets the HelpText of the element.
        /// </summary>
        /// <returns>Help text</returns>
        protected override string GetHelpTextCore()
        {
            // The help text and name say "FrozenColumnSplitter", singular, unlike the class name;
            // tests match this exact text.
            return "FrozenColumnSplitter";
        }

        /// <summary>
        /// Gets the owner's <see cref="FrozenColumnsSplitter"/>
        /// </summary>
        internal FrozenColumnsSplitter OwnerFrozenColumnsSplitter
        {
            get { return this.Owner as FrozenColumnsSplitter; }
        }

        /// <summary>
        /// Override the GetNameCore method
        /// </summary>
        /// <returns></returns>
        protected override string GetNameCore()
        {
            return "FrozenColumnSplitter";
        }

        /// <summary>
        /// Gets the name of the class.
        /// </summary>
        /// <returns>The name of the class.</returns>
        protected override string GetClassNameCore()
        {
            return this.Owner.GetType().Name;
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Custom;
        }

        /// <summary>
        /// Gets a value indicating the status of the owner element.
        /// </summary>
        /// <returns>Returns a value that indicating the status of the owner element.</returns>
        protected override string GetItemStatusCore()
        {
            if (this.OwnerFrozenColumnsSplitter != null)
            {
                // Three "!#"-terminated fields: horizontal offset, parent grid text and parent row
                // text, each empty when null, then the base status.
                string args = string.Format("{0}!#{1}!#{2}!#"
                    , this.OwnerFrozenColumnsSplitter.HorizontalOffset.ToString()
                    , this.OwnerFrozenColumnsSplitter.ParentGrid != null ? this.OwnerFrozenColumnsSplitter.ParentGrid.ToString() : string.Empty
                    , this.OwnerFrozenColumnsSplitter.ParentRow != null ? this.OwnerFrozenColumnsSplitter.ParentRow.ToString() : string.Empty);

                return args + this.OwnerFrozenColumnsSplitter.GetBaseControlItemStatus();
            }
            return string.Empty;
        }
    }
}
