/*
 * Declares the built-in command groups as fields whose CommandGroupExport attributes carry all of
 * the data: id, display text, parent group, placement, default behavior and icon. The fields
 * themselves hold nothing; the attributes are what gets exported. Warning 1591 (missing XML
 * comments) is turned off for these public fields.
 */
#pragma warning disable 1591


namespace Telerik.BlackDragon.Client.CommandModel
{
	internal class BuiltInCommandGroupsController : IController
	{
		/// <summary>
		/// Root group with no text; the entries below name it in Groups.
		/// </summary>
		[CommandGroupExport("HeaderMenu")]
		public CommandGroupDefinition HeaderMenu;
		/// <summary>
		/// Starts the header chain after BackToDashboard; the chain then runs Add, Save, Run,
		/// Version Control, Publish through each After value.
		/// </summary>
		[CommandGroupExport("HeaderMenuAdd", Text="Add", Groups="HeaderMenu", After="BackToDashboard", ImageUri="/Telerik.BlackDragon.Client.Core;component/Resources/Add.png")]
		public CommandGroupDefinition HeaderMenuAdd;
		[CommandGroupExport("HeaderMenuRun", Text="Run", DefaultBehavior=Telerik.BlackDragon.Client.CommandModel.DefaultCommandBehavior.Sticky, Groups="HeaderMenu", After="HeaderMenuSave", ImageUri="/Telerik.BlackDragon.Client.Core;component/Resources/Run.png")]
		public CommandGroupDefinition HeaderMenuRun;
		/// <summary>
		/// After lists two ids separated by a comma: HeaderMenuVersionControl and
		/// VersionControlContextMenu.
		/// </summary>
		[CommandGroupExport("HeaderMenuPublish", Text="Publish", DefaultBehavior=Telerik.BlackDragon.Client.CommandModel.DefaultCommandBehavior.Sticky, Groups="HeaderMenu", After="HeaderMenuVersionControl,VersionControlContextMenu", ImageUri="/Telerik.BlackDragon.Client.Core;component/Resources/Publish.png")]
		public CommandGroupDefinition HeaderMenuPublish;
		/// <summary>
		/// Unlike the other header icons, this image comes from the Documents.Core assembly's
		/// resources.
		/// </summary>
		[CommandGroupExport("HeaderMenuSave", Text="Save", DefaultBehavior=Telerik.BlackDragon.Client.CommandModel.DefaultCommandBehavior.First, Groups="HeaderMenu", After="HeaderMenuAdd", ImageUri="/Telerik.BlackDragon.Client.Documents.Core;component/Resources/Save.png")]
		public CommandGroupDefinition HeaderMenuSave;
		[CommandGroupExport("HeaderMenuVersionControl", Text="Version Control", DefaultBehavior=Telerik.BlackDragon.Client.CommandModel.DefaultCommandBehavior.First, Groups="HeaderMenu", After="HeaderMenuRun")]
		public CommandGroupDefinition HeaderMenuVersionControl;
		/// <summary>
		/// The remaining groups set only an id, apart from DirectoryProjectItemAdd, which also sets
		/// Text but names no parent group.
		/// </summary>
		[CommandGroupExport("AppDashboardToolBar")]
		public CommandGroupDefinition AppDashboardToolBar;
		[CommandGroupExport("AppDashboardToolBarRight")]
		public CommandGroupDefinition AppDashboardToolBarRight;
		[CommandGroupExport("DirectoryProjectItemAdd", Text="Add")]
		public CommandGroupDefinition DirectoryProjectItemAdd;
		[CommandGroupExport("ProjectNavigatorContextMenu")]
		public CommandGroupDefinition ProjectNavigatorContextMenu;
		[CommandGroupExport("CodeEditorContextMenu")]
		public CommandGroupDefinition CodeEditorContextMenu;
		[CommandGroupExport("DocumentTabsContextMenu")]
		public CommandGroupDefinition DocumentTabsContextMenu;
		[CommandGroupExport("DocumentTabsHeader")]
		public CommandGroupDefinition DocumentTabsHeader;
		[CommandGroupExport("UserMenu")]
		public CommandGroupDefinition UserMenu;
		[CommandGroupExport("TestNavigatorContextMenu")]
		public CommandGroupDefinition TestNavigatorContextMenu;
	}
}
