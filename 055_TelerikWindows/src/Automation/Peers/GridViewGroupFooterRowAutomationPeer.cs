/*
 * Exposes a group footer row to UI Automation as a custom control with a fixed name and its
 * runtime class name. Its automation id is derived from the key of the row's group.
 */
using System.Windows.Automation.Peers;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
namespace Telerik.Windows.Automation.Peers
{
public class GridViewGroupFooterRowAutomationPeer:FrameworkElementAutomationPeer
{
#region Constructors and destructors
 public GridViewGroupFooterRowAutomationPeer(GridViewGroupFooterRow owner):
base(owner)
{
}
#endregion

#region Overrides
protected override string GetItemStatusCore(){
if (this.OwnerGridViewFooterRow != null) {
return this.OwnerGridViewFooterRow.GetBaseControlItemStatus();
}
return string.Empty;
}
#endregion

#region Properties
 internal GridViewGroupFooterRow OwnerGridViewFooterRow
{
get{
return (GridViewGroupFooterRow)this.Owner;
}
}
#endregion

#region Methods

protected override AutomationControlType GetAutomationControlTypeCore(){
return AutomationControlType.Custom;
}
protected override string GetAutomationIdCore(){
var group=this.OwnerGridViewFooterRow.Group;
// Without a group or key the base id is used. A key "East" gives GroupFooterRow_East, so rows of
// different groups get different ids as long as their keys print differently.
if (group!=null&&group.Key!=null)
{
return string.Format("GroupFooterRow_{0}",group.Key.ToString());
}
return base.GetAutomationIdCore();
}

protected override string GetClassNameCore(){
    return this.Owner.GetType().Name;
}
protected override string GetNameCore()
{
    return "GridViewGroupFooterRow";
}
#endregion
}
}
