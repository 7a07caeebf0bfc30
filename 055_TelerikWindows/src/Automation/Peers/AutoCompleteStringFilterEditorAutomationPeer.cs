/*
 * Gives UI Automation a name, an automation id and a child list for an auto-complete string filter
 * editor, so that UI tests can find the editor and its watermark text box. The name comes from
 * several places, tried in order: the editor's own Name, its position among sibling editors inside
 * a filtering control, or the unique name of the grid column that hosts its header cell. The
 * automation id first tries a cached id, then the Name, and then falls back to the same name
 * logic. The child list contains only the first watermark text box, and that text box is given an
 * id derived from this peer's name.
 */
namespace Telerik.Windows.Automation.Peers
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Automation.Peers;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.Filtering.Editors;
    using Telerik.Windows.Controls.GridView;

    /// <summary>
    /// Exposes <see cref="AutoCompleteStringFilterEditor"/> types to UI Automation.
    /// </summary>
    public class AutoCompleteStringFilterEditorAutomationPeer : StringFilterEditorAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AutoCompleteStringFilterEditorAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public AutoCompleteStringFilterEditorAutomationPeer(AutoCompleteStringFilterEditor owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Uses an 'as' cast, so this is null when the owner is some other element; every member
        /// below checks for null before using it.
        /// </summary>
        private AutoCompleteStringFilterEditor OwningAutoCompleteStringFilterEditor
        {
            get
            {
                return this.Owner as AutoCompleteStringFilterEditor;
            }
        }

        /// <summary>
        /// Gets the help text core.
        /// </summary>
        protected override string GetHelpTextCore()
        {
            return "AutoCompleteStringFilterEditor";
        }

        /// <summary>
        /// Gets the class name core.
        /// </summary>
        protected override string GetClassNameCore()
        {
            return typeof(AutoCompleteStringFilterEditor).Name;
        }

        /// <summary>
        /// Gets the name core.
        /// </summary>
        protected override string GetNameCore()
        {
            // Tries each source in order and returns the first that applies; an empty string comes
            // back only when the owner is not this editor type.
            if (this.OwningAutoCompleteStringFilterEditor != null)
            {
                string objectName = this.OwningAutoCompleteStringFilterEditor.Name;
                if (!string.IsNullOrEmpty(objectName))
                {
                    return objectName;
                }

                // We are using FilteringPopup
                var dataContext = this.OwningAutoCompleteStringFilterEditor.DataContext;
                if (dataContext != null)
                {
                    var type = dataContext.GetType();
                    // Matches the data context type by its simple name string, not by a type
                    // reference, so any class with that exact name will match.
                    if (type.Name == "FilterDescriptorViewModel")
                    {
                        // Walks up the ancestors and takes the nearest one whose type name is
                        // exactly "FilteringControl".
                        var filteringControl = this.OwningAutoCompleteStringFilterEditor.GetParents().FirstOrDefault(p => p.GetType().Name == "FilteringControl");
                        if (filteringControl != null)
                        {
                            var filteringAutoCompleteEditorsCollection = filteringControl.ChildrenOfType<AutoCompleteStringFilterEditor>();
                            if (filteringAutoCompleteEditorsCollection != null)
                            {
                                if (filteringAutoCompleteEditorsCollection.Contains(this.OwningAutoCompleteStringFilterEditor))
                                {
                                    // The index counts every auto-complete editor below the
                                    // filtering control, in the order ChildrenOfType returns them;
                                    // the second one found gives "ACSFE_1".
                                    var currentEditorIndex = filteringAutoCompleteEditorsCollection.ToList().IndexOf(this.OwningAutoCompleteStringFilterEditor);
                                    return string.Format("ACSFE_{0}", currentEditorIndex);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // With no data context, the editor is treated as part of a column header, and
                    // the name is built from that column's UniqueName.
                    GridViewHeaderCell cell = this.OwningAutoCompleteStringFilterEditor.ParentOfType<GridViewHeaderCell>();
                    if (cell != null && cell.Column != null)
                    {
                        return string.Format("AutoCompleteStringFilterEditor_{0}", cell.Column.UniqueName);
                    }
                    return "AutoCompleteStringFilterEditor";
                }

                // Reached when the data context is some other type, or when no matching filtering
                // control or editor index was found.
                return "AutoCompleteStringFilterEditor";
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets the automation id overriden
        /// </summary>
        protected override string GetAutomationIdCore()
        {
            // Tries the cached automation id first, then a "AutoCompleteStringFilterEditor_"
            // prefix plus the Name, and otherwise reuses GetNameCore so that the id and the name
            // agree.
            if (this.OwningAutoCompleteStringFilterEditor != null && !string.IsNullOrEmpty(this.OwningAutoCompleteStringFilterEditor.CachedAutomationId))
            {
                return this.OwningAutoCompleteStringFilterEditor.CachedAutomationId;
            }

            if (this.OwningAutoCompleteStringFilterEditor != null && !string.IsNullOrEmpty(this.OwningAutoCompleteStringFilterEditor.Name))
            {
                return string.Format("AutoCompleteStringFilterEditor_{0}", this.OwningAutoCompleteStringFilterEditor.Name);
            }

            return this.GetNameCore();
        }

        /// <summary>
        /// Overwrites the watermark's automation id every time the children are queried, so it
        /// always tracks the current name of this editor.
        /// </summary>
        protected override List<AutomationPeer> GetChildrenCore()
        {
            var childrenAutomationList = new List<AutomationPeer>();
            var watermark = this.GetChildWatermarkTextBoxAutomationElement();
            if (watermark != null)
            {
                // The second part is the watermark element's own ToString result, joined to this
                // peer's name with an underscore.
                var watermarkAutomationId = string.Format("{0}_{1}", this.GetNameCore(), watermark);
                AutomationProperties.SetAutomationId(watermark, watermarkAutomationId);
                childrenAutomationList.Add(new RadWatermarkTextBoxAutomationPeer(watermark as RadWatermarkTextBox));
            }

            return childrenAutomationList;
        }

        /// <summary>
        /// Returns null when there is no owner or no watermark text box below it; otherwise it
        /// returns the first one found.
        /// </summary>
        private UIElement GetChildWatermarkTextBoxAutomationElement()
        {
            if (this.OwningAutoCompleteStringFilterEditor != null)
            {
                return this.OwningAutoCompleteStringFilterEditor.ChildrenOfType<RadWatermarkTextBox>().FirstOrDefault();
            }

            return null;
        }
    }
}
