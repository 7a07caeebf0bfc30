/*
 * Defines one command set GUID and the numeric ids of the menus and commands in it, then pairs
 * some of them into CommandID values. A CommandID is compared by both GUID and number, so the same
 * number under a different GUID names a different command. The ids only need to be distinct within
 * this set.
 */
using System;
using System.ComponentModel.Design;

using Microsoft.VisualStudio.Shell;

namespace Telerik.BlackDragon.Client.Identifiers
{
    public class WelmelinMenuIdentifiers
    {
        /// <summary>
        /// These private menu ids can be reached only through the CommandID fields below. Their
        /// 0x2000 range keeps them apart from the 0x01xx command ids.
        /// </summary>
        private const int IDM_ICE_PROPERTIES = 0x2000;
        private const int IDM_ICE_PLUGINS_CONTAINER = 0x2001;
        private const int IDM_ICE_TARGETEDFILES = 0x2003;
        private const int IDM_ICE_CORDOVA = 0x2004;

        /// <summary>
        /// These two menu ids are public and have no CommandID here, so callers must pair them with
        /// SelnoRexCommandSet themselves.
        /// </summary>
        public const int IDM_ICE_TOP_LEVEL_MENU = 0x2005;
        public const int IDM_ICE_RUN_SUB_MENU = 0x2007;

        //menu item IDs
        public const int IDC_ICE_PUBLISH = 0x0100;

        public const int IDC_ICE_OPTIONS = 0x0101;

        public const int IDC_ICE_BUILD = 0x0102;
        public const int IDC_ICE_BUILD_DEPLOY = 0x0103;
        public const int IDC_ICE_MANAGE_PACKAGES = 0x0104;

        public const int IDC_ICE_LOGIN = 0x0107;
        public const int IDC_ICE_LOGOUT = 0x0108;

        public const int IDC_ICE_RUN_IN_SIMULATOR = 0x0109;
        
        /// <summary>
        /// This id is private and is exposed only as OpenPropertiesCommand.
        /// </summary>
        private const int IDC_ICE_PROPERTIES_OPEN = 0x0110;
        public const int IDC_ICE_IMPORT_PLUGIN = 0x0111;
        public const int IDC_ICE_IMPORT_PLUGIN_ITEM = 0x0112;
        public const int IDC_ICE_DEVICE_LIST = 0x0113;

        public const int IDC_ICE_ANDROID_MANIFEST = 0x0114;
        public const int IDC_ICE_ANDROID_CONFIG_XML = 0x0115;
        public const int IDC_ICE_IOS_INFO_PLIST = 0x0116;
        public const int IDC_ICE_IOS_CONFIG_XML = 0x0117;

        public const int IDC_ICE_LINK_WITH_CLOUD = 0x0118;
        public const int IDC_ICE_EDIT_ANDROID_MANIFEST = 0x0119;
        
        /// <summary>
        /// The values are hexadecimal, so 0x0120 follows 0x0119 with six unused ids in between.
        /// </summary>
        public const int IDC_ICE_EDIT_ANDROID_CONFIG_XML = 0x0120;
        public const int IDC_ICE_EDIT_IOS_INFO_PLIST = 0x0121;
        public const int IDC_ICE_EDIT_IOS_CONFIG_XML = 0x0122;

        public const int IDC_ICE_ABOUT = 0x0123;
        public const int IDC_ICE_REMOVE_CLOUD_LINK = 0x0124;
        public const int IDC_ICE_RUN_IN_SIMULATOR_PROJ = 0x0125;
        public const int IDC_ICE_BUILD_PROJ = 0x0126;
        public const int IDC_ICE_BUILD_DEPLOY_PROJ = 0x0127;
        public const int IDC_ICE_LINK_WITH_CLOUD_PROJ = 0x0128;
        public const int IDC_ICE_PUBLISH_PROJ = 0x0129;
        public const int IDC_ICE_EDIT_WP8_MANIFEST = 0x0130;
        public const int IDC_ICE_EDIT_WP8_CONFIG_XML = 0x0131;
        public const int IDC_ICE_WP8_MANIFEST = 0x0132;
        public const int IDC_ICE_WP8_CONFIG_XML = 0x0133;

        public const int IDC_ICE_DATA_NAVIGATOR = 0x0134;
        public const int IDC_ICE_SHOW_DOCUMENTATION = 0x0135;
        public const int IDC_ICE_SUGGEST_FEATURE = 0x0136;
        public const int IDC_ICE_GOTO_FORUM = 0x0137;
        public const int IDC_ICE_GOTO_SUPPORT = 0x0138;
        public const int IDC_ICE_GOTO_BLOG = 0x0139;
        public const int IDC_ICE_CHANGE_ACCOUNTS = 0x0140;
        public const int IDC_ICE_CHECK_UPDATES = 0x0141;
        public const int IDC_ICE_MANAGE_PACKAGES_PROJ = 0x0142;
        public const int IDC_ICE_IMPORT_PLUGIN_PROJ = 0x0143;
        public const int IDC_ICE_RUN_IN_NATIVE_EMULATOR = 0x0144;
        public const int IDC_ICE_CLONE_SAMPLE = 0x0145;
        public const int IDC_ICE_PUBLISH_LIVEPATCH = 0x0146;
        public const int IDC_ICE_DEBUG_IOS_APPLICATION = 0x0147;
        public const int IDC_ICE_DEBUG_ANDROID_APPLICATION = 0x014B;

        public const int IDC_ICE_DEBUG_SIMULATOR_APPLICATION = 0x0150;
        public const int IDC_ICE_START_PAGE = 0x0151;
        public const int IDC_ICE_GET_CLOUD_PROJECT = 0x0152;
        public const int IDC_ICE_SYNC_WITH_CLOUD = 0x0153;
        public const int IDC_ICE_SYNC_WITH_CLOUD_PROJ = 0x0154;
        public const int IDC_ICE_REMOVE_PROJECT = 0x0155;
        public const int IDC_ICE_OPEN_TUTORIALS = 0x0156;

        // commands for the Welmelinn's main menu
        public static readonly Guid SelnoRexCommandSet = new Guid("df11c7f1-c849-4be9-becd-c295343d3567");

        /// <summary>
        /// Static initializers run in textual order. SelnoRexCommandSet is declared above these
        /// fields, so they get its real value; moving it below them would give every CommandID
        /// Guid.Empty.
        /// </summary>
        public static readonly CommandID PropertiesContextMenu = new CommandID(SelnoRexCommandSet, IDM_ICE_PROPERTIES);
        public static readonly CommandID PluginsContainerContextMenu = new CommandID(SelnoRexCommandSet, IDM_ICE_PLUGINS_CONTAINER);
        public static readonly CommandID TargetedFilesContextMenu = new CommandID(SelnoRexCommandSet, IDM_ICE_TARGETEDFILES);
        public static readonly CommandID CordovaContextMenu = new CommandID(SelnoRexCommandSet, IDM_ICE_CORDOVA);

        public static readonly CommandID OpenPropertiesCommand = new CommandID(SelnoRexCommandSet, IDC_ICE_PROPERTIES_OPEN);
        public static readonly CommandID ImportPluginCommand = new CommandID(SelnoRexCommandSet, IDC_ICE_IMPORT_PLUGIN);
        public static readonly CommandID AddPluginFromArchiveCommand = new CommandID(SelnoRexCommandSet, IDC_ICE_IMPORT_PLUGIN_ITEM);

        /// <summary>
        /// For example, iOSDeviceLauncher is SelnoRexCommandSet paired with 0x0147, which is 327 in
        /// decimal.
        /// </summary>
        public static readonly CommandID iOSDeviceLauncher = new CommandID(SelnoRexCommandSet, IDC_ICE_DEBUG_IOS_APPLICATION);
        public static readonly CommandID AndroidDeviceLauncher = new CommandID(SelnoRexCommandSet, IDC_ICE_DEBUG_ANDROID_APPLICATION);
        public static readonly CommandID SimulatorLauncher = new CommandID(SelnoRexCommandSet, IDC_ICE_DEBUG_SIMULATOR_APPLICATION);
    }
}
