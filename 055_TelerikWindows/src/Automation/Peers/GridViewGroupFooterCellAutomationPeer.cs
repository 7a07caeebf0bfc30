/*
 * Exposes a group footer cell to UI Automation as a custom control. Its name, automation id and
 * item status come from the owning cell, its column and the group row that encloses it in the
 * visual tree.
 */
using System.Windows.Automation.Peers;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
namespace Telerik.Windows.Automation.Peers
{
public class GridViewGroupFooterCellAutomationPeer:FrameworkElementAutomationPeer
{
#region Constructors and destructors
 public GridViewGroupFooterCellAutomationPeer(GridViewGroupFooterCell owner):
base(owner)
{
}
#endregion

#region Overrides
protected override string GetItemStatusCore(){
if (this.OwnerGridViewGroupFooterCell != null) {
return this.OwnerGridViewGroupFooterCell.GetBaseControlItemStatus();
}
return string.Empty;
}
#endregion

#region Properties
 /// <summary>
 /// Casts Owner, which the base constructor sets from the GridViewGroupFooterCell passed to this
 /// peer's constructor.
 /// </summary>
 internal GridViewGroupFooterCell OwnerGridViewGroupFooterCell
{
get{
return (GridViewGroupFooterCell)this.Owner;
}
}
#endregion

#region Methods

protected override AutomationControlType GetAutomationControlTypeCore(){
return AutomationControlType.Custom;
}
protected override string GetAutomationIdCore(){
var groupRow = this.OwnerGridViewGroupFooterCell.ParentOfType<GridViewGroupRow>();
var column=this.OwnerGridViewGroupFooterCell.Column;
// The id is built only when the column, an enclosing group row and its group key all exist. For
// key "East" and column unique name "Total" it reads GroupFooterCell_GroupEast_ColumnTotal.
if (column!=null&&groupRow!=null&&groupRow.Group.Key!=null)
{
return string.Format("GroupFooterCell_Group{0}_Column{1}",groupRow.Group.Key.ToString(),column.UniqueName);
}

return base.GetAutomationIdCore();
}
protected override string GetNameCore()
{
    // A footer cell with no column gets a fixed name instead of a column's unique name.
    if (this.OwnerGridViewGroupFooterCell.Column==null)
    {
		return "GridViewGroupFooterCell";
        
    }
    return this.OwnerGridViewGroupFooterCell.Column.UniqueName;
}
protected override string GetClassNameCore(){
    return this.Owner.GetType().Name;
}
#endregion
}
}
