/*
 * Holds the fixed strings for the backend services part of the navigator: its title and tooltip,
 * two type identifiers, image file names, and the commands that open portal pages, show or edit
 * cloud code. Most commands come as a triple of identifier, title text and tooltip. Identifiers
 * share the DataNavigator.Everlive prefix and must stay distinct even where two commands show the
 * same title.
 */
namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive
{
    public static class EverliveConstants
    {
        public const string EverliveTitleText = "Telerik Backend Services";
        public const string EverliveToolTip = "Telerik Backend Services";
        
        /// <summary>
        /// Type names matched as plain strings, so their spelling and case must stay as they are.
        /// </summary>
        public const string UsersTypeIdentifier = "Users";
        public const string FilesTypeIdentifier = "Files";

        /// <summary>
        /// Each image entry is a bare file name with no folder or scheme.
        /// </summary>
        public const string EverliveImageUri = "Everlive.png";
        public const string ApplicationImageUri = "Application.png";
        public const string TypeImageUri = "Type.png";
        public const string SystemImageUri = "System.png";
        public const string DateImageUri = "Date.png";
        public const string FileImageUri = "File.png";
        public const string LocationImageUri = "Location.png";
        public const string NumberImageUri = "Number.png";
        public const string ObjectImageUri = "Object.png";
        public const string RelationImageUri = "Relation.png";
        public const string TextImageUri = "Text.png";
        public const string YesNoImageUri = "YesNo.png";
        public const string UnknownImageUri = "Unknown.png";
        public const string NavigateImageUri = "Navigate.png";
        public const string CodeImageUri = "Code.png";
        public const string LogImageUri = "Log.png";
        public const string UsersImageUri = "Users.png";
        public const string FilesImageUri = "Files.png";

        /// <summary>
        /// From here each command is a triple: an identifier that names the command, a short title
        /// for menus and a longer tooltip.
        /// </summary>
        public const string NavigateToHomePageIdentifier = "DataNavigator.Everlive.NavigateToHomePage";
        public const string NavigateToHomePageTitleText = "Open Telerik Platform Portal";
        public const string NavigateToHomePageToolTip = "Open the Telerik Platform Home page";

        /// <summary>
        /// The identifier says main page while the title and tooltip speak of the application and
        /// project.
        /// </summary>
        public const string NavigateToMainPageIdentifier = "DataNavigator.Everlive.NavigateToMainPage";
        public const string NavigateToMainPageTitleText = "Show Application";
        public const string NavigateToMainPageToolTip = "Open the Project in the Telerik Platform Portal";

        public const string NavigateToUsersPageIdentifier = "DataNavigator.Everlive.NavigateToUsersPage";
        public const string NavigateToUsersPageTitleText = "Edit Users";
        public const string NavigateToUsersPageToolTip = "Open the Users page in the Telerik Platform Portal";

        public const string NavigateToRolesPageIdentifier = "DataNavigator.Everlive.NavigateToRolesPage";
        public const string NavigateToRolesPageTitleText = "Edit Roles";
        public const string NavigateToRolesPageToolTip = "Open the Roles page in the Telerik Platform Portal";

        public const string NavigateToFilesPageIdentifier = "DataNavigator.Everlive.NavigateToFilesPage";
        public const string NavigateToFilesPageTitleText = "Edit Files";
        public const string NavigateToFilesPageToolTip = "Open the Files page in the Telerik Platform Portal";

        public const string NavigateToSettingsPageIdentifier = "DataNavigator.Everlive.NavigateToSettingsPage";
        public const string NavigateToSettingsPageTitleText = "Edit Settings";
        public const string NavigateToSettingsPageToolTip = "Open the Settings page in the Telerik Platform Portal";

        /// <summary>
        /// Shares the title "Show Log" with OutputCloudCodeLogTitleText, so only the identifier
        /// tells the portal log page apart from the in-tool log output.
        /// </summary>
        public const string NavigateToCloudCodeLogPageIdentifier = "DataNavigator.Everlive.NavigateToCloudCodeLogPage";
        public const string NavigateToCloudCodeLogPageTitleText = "Show Log";
        public const string NavigateToCloudCodeLogPageToolTip = "Open the Logs page in the Telerik Platform Portal";

        public const string NavigateToItemsPageIdentifier = "DataNavigator.Everlive.NavigateToItemsPage";
        public const string NavigateToItemsPageTitleText = "Show Data Browser";
        public const string NavigateToItemsPageToolTip = "Open the Data Browser page in the Telerik Platform Portal";

        /// <summary>
        /// The structure and fields commands share the same title "Edit Fields" and the same
        /// tooltip about the Structure page; only their identifiers differ.
        /// </summary>
        public const string NavigateToStructurePageIdentifier = "DataNavigator.Everlive.NavigateToStructurePage";
        public const string NavigateToStructurePageTitleText = "Edit Fields";
        public const string NavigateToStructurePageToolTip = "Open the Structure page in the Telerik Platform Portal";

        public const string NavigateToPermissionsPageIdentifier = "DataNavigator.Everlive.NavigateToPermissionsPage";
        public const string NavigateToPermissionsPageTitleText = "Edit Permissions";
        public const string NavigateToPermissionsPageToolTip = "Open the Permissions page in the Telerik Platform Portal";

        public const string NavigateToCloudCodePageIdentifier = "DataNavigator.Everlive.NavigateToCloudCodePage";
        public const string NavigateToCloudCodePageTitleText = "Edit Cloud Code";
        public const string NavigateToCloudCodePageToolTip = "Open the Cloud Code page in the Telerik Platform Portal";

        public const string NavigateToFieldsPageIdentifier = "DataNavigator.Everlive.NavigateToFieldsPage";
        public const string NavigateToFieldsPageTitleText = "Edit Fields";
        public const string NavigateToFieldsPageToolTip = "Open the Structure page in the Telerik Platform Portal";

        /// <summary>
        /// Unlike the navigation commands above, this one shows the cloud code log rather than
        /// opening a portal page.
        /// </summary>
        public const string OutputCloudCodeLogIdentifier = "DataNavigator.Everlive.OutputCloudCodeLog";
        public const string OutputCloudCodeLogTitleText = "Show Log";
        public const string OutputCloudCodeLogToolTip = "Show the cloud code log";

        public const string EditCloudCodeIdentifier = "DataNavigator.Everlive.EditCloudCode";
        public const string EditCloudCodeTitleText = "Edit Cloud Code";
        public const string EditCloudCodeToolTip = "Open the cloud code for editing";
        /// <summary>
        /// A command group identifier with no title or tooltip beside it, unlike the commands
        /// above.
        /// </summary>
        public const string DebugCloudCodeCommandGroupIdentifier = "DataNavigator.Everlive.DebugCloudCode";

        /// <summary>
        /// A category name, kept apart from the command identifiers and with no DataNavigator
        /// prefix.
        /// </summary>
        public const string CloudCodeCategory = "CloudCode";
    }
}
