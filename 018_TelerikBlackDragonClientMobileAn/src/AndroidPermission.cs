/*
 * Lists Android permission identifiers as an enumeration, attaching a DisplayAttribute to each
 * member that carries three strings: the upper-case permission constant (Name), the complete
 * dotted permission string (ShortName) and a readable explanation (Description). There is no logic
 * here. The strings can only be read back by reflecting over an enum field and fetching its
 * DisplayAttribute, which is why this using directive is needed. Members appear in alphabetical
 * order of their Name value and take implicit integer values from zero upward in that order. A
 * member's position is therefore also its numeric identity, and the order of entries cannot be
 * rearranged without changing those numbers.
 */
using System.ComponentModel.DataAnnotations;

namespace Telerik.BlackDragon.Client.Mobile.Android
{
    /// <summary>
    /// No underlying type or explicit values are given, so the enum is backed by int and numbered
    /// 0, 1, 2 and so on in declaration order. AccessCheckinProperties is 0, AccessFineLocation is
    /// 2, and WriteVoicemail, the last of 151 members, is 150. Inserting a member anywhere but the
    /// end shifts every later value by one, which changes what any integer already stored or sent
    /// now means. There is no Flags attribute, and the values overlap as bit patterns.
    /// AccessCoarseLocation (1) OR AccessFineLocation (2) gives 3, which is
    /// AccessLocationExtraCommands.
    /// </summary>
    public enum AndroidPermission
    {
        /// <summary>
        /// Every entry follows one pattern. Name is the upper-case constant, ShortName is the full
        /// permission string, and Description is free text. The member identifier is Name rewritten
        /// word by word in Pascal case, so ACCESS_CHECKIN_PROPERTIES becomes
        /// AccessCheckinProperties. DisplayAttribute exposes the strings through its Name,
        /// ShortName and Description properties and through GetName, GetShortName and
        /// GetDescription. With no ResourceType set, those getters return the literal text written
        /// here rather than a localized lookup.
        /// </summary>
        [Display(Name = "ACCESS_CHECKIN_PROPERTIES", ShortName = "android.permission.ACCESS_CHECKIN_PROPERTIES", Description = "Allows read/write access to the 'properties' table in the checkin database, to change values that get uploaded.")]
        AccessCheckinProperties,

        /// <summary>
        /// AccessCoarseLocation (1) and AccessFineLocation (2) are two independent members. Nothing
        /// in the enum relates one to the other beyond their order, so code that wants to treat
        /// them as a group has to list both.
        /// </summary>
        [Display(Name = "ACCESS_COARSE_LOCATION", ShortName = "android.permission.ACCESS_COARSE_LOCATION", Description = "Allows an app to access approximate location derived from network location sources such as cell towers and Wi-Fi.")]
        AccessCoarseLocation,

        [Display(Name = "ACCESS_FINE_LOCATION", ShortName = "android.permission.ACCESS_FINE_LOCATION", Description = "Allows an app to access precise location from location sources such as GPS, cell towers, and Wi-Fi.")]
        AccessFineLocation,

        /// <summary>
        /// ACCESS_LOCATION_EXTRA_COMMANDS sorts after ACCESS_FINE_LOCATION because L follows F
        /// after the shared ACCESS_ prefix, which gives it the value 3.
        /// </summary>
        [Display(Name = "ACCESS_LOCATION_EXTRA_COMMANDS", ShortName = "android.permission.ACCESS_LOCATION_EXTRA_COMMANDS", Description = "Allows an application to access extra location provider commands")]
        AccessLocationExtraCommands,

        [Display(Name = "ACCESS_MOCK_LOCATION", ShortName = "android.permission.ACCESS_MOCK_LOCATION", Description = "Allows an application to create mock location providers for testing")]
        AccessMockLocation,

        [Display(Name = "ACCESS_NETWORK_STATE", ShortName = "android.permission.ACCESS_NETWORK_STATE", Description = "Allows applications to access information about networks")]
        AccessNetworkState,

        [Display(Name = "ACCESS_SURFACE_FLINGER", ShortName = "android.permission.ACCESS_SURFACE_FLINGER", Description = "Allows an application to use SurfaceFlinger's low level features.")]
        AccessSurfaceFlinger,

        [Display(Name = "ACCESS_WIFI_STATE", ShortName = "android.permission.ACCESS_WIFI_STATE", Description = "Allows applications to access information about Wi-Fi networks")]
        AccessWifiState,

        [Display(Name = "ACCOUNT_MANAGER", ShortName = "android.permission.ACCOUNT_MANAGER", Description = "Allows applications to call into AccountAuthenticators.")]
        AccountManager,

        /// <summary>
        /// This ShortName uses the com.android.voicemail.permission prefix instead of
        /// android.permission. The full permission string therefore cannot be rebuilt by putting a
        /// fixed prefix in front of Name; the only reliable source is ShortName. ReadVoicemail and
        /// WriteVoicemail share this prefix.
        /// </summary>
        [Display(Name = "ADD_VOICEMAIL", ShortName = "com.android.voicemail.permission.ADD_VOICEMAIL", Description = "Allows an application to add voicemails into the system.")]
        AddVoicemail,

        /// <summary>
        /// The account-related entries are spread through the list: AuthenticateAccounts is 10,
        /// GetAccounts 59, ManageAccounts 74 and UseCredentials 134. The order follows the Name
        /// text, not the topic, so related permissions are not next to each other numerically.
        /// </summary>
        [Display(Name = "AUTHENTICATE_ACCOUNTS", ShortName = "android.permission.AUTHENTICATE_ACCOUNTS", Description = "Allows an application to act as an AccountAuthenticator for the AccountManager")]
        AuthenticateAccounts,

        [Display(Name = "BATTERY_STATS", ShortName = "android.permission.BATTERY_STATS", Description = "Allows an application to collect battery statistics")]
        BatteryStats,

        /// <summary>
        /// Of the Bind entries, which run from BindAccessibilityService (12) to BindWallpaper (25),
        /// fourteen members in all, most describe a permission that a service declares so that only
        /// the system may bind to it. BindAppwidget's description instead covers granting widget
        /// data access. The entries sit together only because their Name values share the BIND_
        /// prefix.
        /// </summary>
        [Display(Name = "BIND_ACCESSIBILITY_SERVICE", ShortName = "android.permission.BIND_ACCESSIBILITY_SERVICE", Description = "Must be required by an AccessibilityService, to ensure that only the system can bind to it.")]
        BindAccessibilityService,

        /// <summary>
        /// BIND_APPWIDGET becomes BindAppwidget, not BindAppWidget. The Pascal-case rule
        /// capitalises only the first letter of each underscore-separated word, so a compound word
        /// inside one segment stays lower case after its first letter.
        /// </summary>
        [Display(Name = "BIND_APPWIDGET", ShortName = "android.permission.BIND_APPWIDGET", Description = "Allows an application to tell the AppWidget service which application can access AppWidget's data. The normal user flow is that a user picks an AppWidget to go into a particular host, thereby giving that host application access to the private data from the AppWidget app. An application that has this permission should honor that contract.")]
        BindAppwidget,

        [Display(Name = "BIND_DEVICE_ADMIN", ShortName = "android.permission.BIND_DEVICE_ADMIN", Description = "Must be required by device administration receiver, to ensure that only the system can interact with it.")]
        BindDeviceAdmin,

        [Display(Name = "BIND_DREAM_SERVICE", ShortName = "android.permission.BIND_DREAM_SERVICE", Description = "Must be required by an DreamService, to ensure that only the system can bind to it.")]
        BindDreamService,

        [Display(Name = "BIND_INPUT_METHOD", ShortName = "android.permission.BIND_INPUT_METHOD", Description = "Must be required by an InputMethodService, to ensure that only the system can bind to it.")]
        BindInputMethod,

        [Display(Name = "BIND_NFC_SERVICE", ShortName = "android.permission.BIND_NFC_SERVICE", Description = "Must be required by a HostApduService or OffHostApduService to ensure that only the system can bind to it.")]
        BindNfcService,

        [Display(Name = "BIND_NOTIFICATION_LISTENER_SERVICE", ShortName = "android.permission.BIND_NOTIFICATION_LISTENER_SERVICE", Description = "Must be required by an NotificationListenerService, to ensure that only the system can bind to it.")]
        BindNotificationListenerService,

        [Display(Name = "BIND_PRINT_SERVICE", ShortName = "android.permission.BIND_PRINT_SERVICE", Description = "Must be required by a PrintService, to ensure that only the system can bind to it.")]
        BindPrintService,

        /// <summary>
        /// Likewise, BIND_REMOTEVIEWS becomes BindRemoteviews. Searching for an identifier by
        /// guessing its camel-cased form can miss such entries, so look the member up by its Name
        /// string instead.
        /// </summary>
        [Display(Name = "BIND_REMOTEVIEWS", ShortName = "android.permission.BIND_REMOTEVIEWS", Description = "Must be required by a RemoteViewsService, to ensure that only the system can bind to it.")]
        BindRemoteviews,

        [Display(Name = "BIND_TEXT_SERVICE", ShortName = "android.permission.BIND_TEXT_SERVICE", Description = "Must be required by a TextService (e.g. SpellCheckerService) to ensure that only the system can bind to it.")]
        BindTextService,

        [Display(Name = "BIND_TV_INPUT", ShortName = "android.permission.BIND_TV_INPUT", Description = "Must be required by a TvInputService to ensure that only the system can bind to it.")]
        BindTvInput,

        [Display(Name = "BIND_VOICE_INTERACTION", ShortName = "android.permission.BIND_VOICE_INTERACTION", Description = "Must be required by a VoiceInteractionService, to ensure that only the system can bind to it.")]
        BindVoiceInteraction,

        [Display(Name = "BIND_VPN_SERVICE", ShortName = "android.permission.BIND_VPN_SERVICE", Description = "Must be required by an VpnService, to ensure that only the system can bind to it.")]
        BindVpnService,

        [Display(Name = "BIND_WALLPAPER", ShortName = "android.permission.BIND_WALLPAPER", Description = "Must be required by a WallpaperService, to ensure that only the system can bind to it.")]
        BindWallpaper,

        /// <summary>
        /// BLUETOOTH, BLUETOOTH_ADMIN and BLUETOOTH_PRIVILEGED are three separate values, 26, 27
        /// and 28. The shorter Name sorts first because it is a prefix of the others, and the
        /// numbers express no ranking between them.
        /// </summary>
        [Display(Name = "BLUETOOTH", ShortName = "android.permission.BLUETOOTH", Description = "Allows applications to connect to paired bluetooth devices")]
        Bluetooth,

        [Display(Name = "BLUETOOTH_ADMIN", ShortName = "android.permission.BLUETOOTH_ADMIN", Description = "Allows applications to discover and pair bluetooth devices")]
        BluetoothAdmin,

        [Display(Name = "BLUETOOTH_PRIVILEGED", ShortName = "android.permission.BLUETOOTH_PRIVILEGED", Description = "Allows applications to pair bluetooth devices without user interaction, and to allow or disallow phonebook access or message access. This is not available to third party applications.")]
        BluetoothPrivileged,

        [Display(Name = "BODY_SENSORS", ShortName = "android.permission.BODY_SENSORS", Description = "Allows an application to access data from sensors that the user uses to measure what is happening inside his/her body, such as heart rate.")]
        BodySensors,

        [Display(Name = "BRICK", ShortName = "android.permission.BRICK", Description = "Required to be able to disable the device (very dangerous!).")]
        Brick,

        [Display(Name = "BROADCAST_PACKAGE_REMOVED", ShortName = "android.permission.BROADCAST_PACKAGE_REMOVED", Description = "Allows an application to broadcast a notification that an application package has been removed.")]
        BroadcastPackageRemoved,

        [Display(Name = "BROADCAST_SMS", ShortName = "android.permission.BROADCAST_SMS", Description = "Allows an application to broadcast an SMS receipt notification.")]
        BroadcastSms,

        [Display(Name = "BROADCAST_STICKY", ShortName = "android.permission.BROADCAST_STICKY", Description = "Allows an application to broadcast sticky intents. These are broadcasts whose data is held by the system after being finished, so that clients can quickly retrieve that data without having to wait for the next broadcast.")]
        BroadcastSticky,

        [Display(Name = "BROADCAST_WAP_PUSH", ShortName = "android.permission.BROADCAST_WAP_PUSH", Description = "Allows an application to broadcast a WAP PUSH receipt notification.")]
        BroadcastWapPush,

        /// <summary>
        /// CALL_PHONE (35) precedes CALL_PRIVILEGED (36) because H sorts before R after CALL_P. The
        /// pair differs only in whether emergency numbers are included, according to the
        /// descriptions.
        /// </summary>
        [Display(Name = "CALL_PHONE", ShortName = "android.permission.CALL_PHONE", Description = "Allows an application to initiate a phone call without going through the Dialer user interface for the user to confirm the call being placed.")]
        CallPhone,

        [Display(Name = "CALL_PRIVILEGED", ShortName = "android.permission.CALL_PRIVILEGED", Description = "Allows an application to call any phone number, including emergency numbers, without going through the Dialer user interface for the user to confirm the call being placed.")]
        CallPrivileged,

        /// <summary>
        /// CAMERA is value 37. Entries whose Name is a single word, such as CAMERA, INTERNET or
        /// VIBRATE, map to a single capitalised identifier.
        /// </summary>
        [Display(Name = "CAMERA", ShortName = "android.permission.CAMERA", Description = "Required to be able to access the camera device.")]
        Camera,

        [Display(Name = "CAPTURE_AUDIO_OUTPUT", ShortName = "android.permission.CAPTURE_AUDIO_OUTPUT", Description = "Allows an application to capture audio output.")]
        CaptureAudioOutput,

        [Display(Name = "CAPTURE_SECURE_VIDEO_OUTPUT", ShortName = "android.permission.CAPTURE_SECURE_VIDEO_OUTPUT", Description = "Allows an application to capture secure video output.")]
        CaptureSecureVideoOutput,

        [Display(Name = "CAPTURE_VIDEO_OUTPUT", ShortName = "android.permission.CAPTURE_VIDEO_OUTPUT", Description = "Allows an application to capture video output.")]
        CaptureVideoOutput,

        [Display(Name = "CHANGE_COMPONENT_ENABLED_STATE", ShortName = "android.permission.CHANGE_COMPONENT_ENABLED_STATE", Description = "Allows an application to change whether an application component (other than its own) is enabled or not.")]
        ChangeComponentEnabledState,

        [Display(Name = "CHANGE_CONFIGURATION", ShortName = "android.permission.CHANGE_CONFIGURATION", Description = "Allows an application to modify the current configuration, such as locale.")]
        ChangeConfiguration,

        [Display(Name = "CHANGE_NETWORK_STATE", ShortName = "android.permission.CHANGE_NETWORK_STATE", Description = "Allows applications to change network connectivity state")]
        ChangeNetworkState,

        /// <summary>
        /// CHANGE_WIFI_MULTICAST_STATE sorts before CHANGE_WIFI_STATE because M precedes S. The
        /// multicast entry is 46 and the plain Wi-Fi state entry 47.
        /// </summary>
        [Display(Name = "CHANGE_WIFI_MULTICAST_STATE", ShortName = "android.permission.CHANGE_WIFI_MULTICAST_STATE", Description = "Allows applications to enter Wi-Fi Multicast mode")]
        ChangeWifiMulticastState,

        [Display(Name = "CHANGE_WIFI_STATE", ShortName = "android.permission.CHANGE_WIFI_STATE", Description = "Allows applications to change Wi-Fi connectivity state")]
        ChangeWifiState,

        /// <summary>
        /// CLEAR_APP_CACHE (48) and CLEAR_APP_USER_DATA (49) are consecutive only through
        /// alphabetical order. The descriptions show they cover different scopes: every
        /// application's cache versus user data.
        /// </summary>
        [Display(Name = "CLEAR_APP_CACHE", ShortName = "android.permission.CLEAR_APP_CACHE", Description = "Allows an application to clear the caches of all installed applications on the device.")]
        ClearAppCache,

        [Display(Name = "CLEAR_APP_USER_DATA", ShortName = "android.permission.CLEAR_APP_USER_DATA", Description = "Allows an application to clear user data.")]
        ClearAppUserData,

        [Display(Name = "CONTROL_LOCATION_UPDATES", ShortName = "android.permission.CONTROL_LOCATION_UPDATES", Description = "Allows enabling/disabling location update notifications from the radio.")]
        ControlLocationUpdates,

        [Display(Name = "DELETE_CACHE_FILES", ShortName = "android.permission.DELETE_CACHE_FILES", Description = "Allows an application to delete cache files.")]
        DeleteCacheFiles,

        [Display(Name = "DELETE_PACKAGES", ShortName = "android.permission.DELETE_PACKAGES", Description = "Allows an application to delete packages.")]
        DeletePackages,

        [Display(Name = "DEVICE_POWER", ShortName = "android.permission.DEVICE_POWER", Description = "Allows low-level access to power management.")]
        DevicePower,

        [Display(Name = "DIAGNOSTIC", ShortName = "android.permission.DIAGNOSTIC", Description = "Allows applications to RW to diagnostic resources.")]
        Diagnostic,

        [Display(Name = "DISABLE_KEYGUARD", ShortName = "android.permission.DISABLE_KEYGUARD", Description = "Allows applications to disable the keyguard")]
        DisableKeyguard,

        [Display(Name = "DUMP", ShortName = "android.permission.DUMP", Description = "Allows an application to retrieve state dump information from system services.")]
        Dump,

        [Display(Name = "EXPAND_STATUS_BAR", ShortName = "android.permission.EXPAND_STATUS_BAR", Description = "Allows an application to expand or collapse the status bar.")]
        ExpandStatusBar,

        [Display(Name = "FACTORY_TEST", ShortName = "android.permission.FACTORY_TEST", Description = "Run as a manufacturer test application, running as the root user. Only available when the device is running in manufacturer test mode.")]
        FactoryTest,

        [Display(Name = "FLASHLIGHT", ShortName = "android.permission.FLASHLIGHT", Description = "Allows access to the flashlight")]
        Flashlight,

        [Display(Name = "FORCE_BACK", ShortName = "android.permission.FORCE_BACK", Description = "Allows an application to force a BACK operation on whatever is the top activity.")]
        ForceBack,

        [Display(Name = "GET_ACCOUNTS", ShortName = "android.permission.GET_ACCOUNTS", Description = "Allows access to the list of accounts in the Accounts Service")]
        GetAccounts,

        [Display(Name = "GET_PACKAGE_SIZE", ShortName = "android.permission.GET_PACKAGE_SIZE", Description = "Allows an application to find out the space used by any package.")]
        GetPackageSize,

        [Display(Name = "GET_TASKS", ShortName = "android.permission.GET_TASKS", Description = "Allows an application to get information about the currently or recently running tasks.")]
        GetTasks,

        [Display(Name = "GET_TOP_ACTIVITY_INFO", ShortName = "android.permission.GET_TOP_ACTIVITY_INFO", Description = "Allows an application to retrieve private information about the current top activity, such as any assist context it can provide.")]
        GetTopActivityInfo,

        [Display(Name = "GLOBAL_SEARCH", ShortName = "android.permission.GLOBAL_SEARCH", Description = "This permission can be used on content providers to allow the global search system to access their data. Typically it used when the provider has some permissions protecting it (which global search would not be expected to hold), and added as a read-only permission to the path in the provider where global search queries are performed. This permission can not be held by regular applications; it is used by applications to protect themselves from everyone else besides global search.")]
        GlobalSearch,

        [Display(Name = "HARDWARE_TEST", ShortName = "android.permission.HARDWARE_TEST", Description = "Allows access to hardware peripherals. Intended only for hardware testing.")]
        HardwareTest,

        [Display(Name = "INJECT_EVENTS", ShortName = "android.permission.INJECT_EVENTS", Description = "Allows an application to inject user events (keys, touch, trackball) into the event stream and deliver them to ANY window. Without this permission, you can only deliver events to windows in your own process.")]
        InjectEvents,

        [Display(Name = "INSTALL_LOCATION_PROVIDER", ShortName = "android.permission.INSTALL_LOCATION_PROVIDER", Description = "Allows an application to install a location provider into the Location Manager.")]
        InstallLocationProvider,

        [Display(Name = "INSTALL_PACKAGES", ShortName = "android.permission.INSTALL_PACKAGES", Description = "Allows an application to install packages.")]
        InstallPackages,

        /// <summary>
        /// INSTALL_SHORTCUT uses the com.android.launcher.permission prefix, as does
        /// UNINSTALL_SHORTCUT. Code that assumes every ShortName begins with android.permission
        /// would mis-handle both.
        /// </summary>
        [Display(Name = "INSTALL_SHORTCUT", ShortName = "com.android.launcher.permission.INSTALL_SHORTCUT", Description = "Allows an application to install a shortcut in Launcher.")]
        InstallShortcut,

        /// <summary>
        /// INTERNAL_SYSTEM_WINDOW (69) sorts before INTERNET (70) because A precedes E after the
        /// shared INTERN letters. Adding a permission whose Name sorts before these in alphabetical
        /// position would move both values up by one.
        /// </summary>
        [Display(Name = "INTERNAL_SYSTEM_WINDOW", ShortName = "android.permission.INTERNAL_SYSTEM_WINDOW", Description = "Allows an application to open windows that are for use by parts of the system user interface.")]
        InternalSystemWindow,

        [Display(Name = "INTERNET", ShortName = "android.permission.INTERNET", Description = "Allows applications to open network sockets.")]
        Internet,

        [Display(Name = "KILL_BACKGROUND_PROCESSES", ShortName = "android.permission.KILL_BACKGROUND_PROCESSES", Description = "Allows an application to call killBackgroundProcesses(String).")]
        KillBackgroundProcesses,

        [Display(Name = "LOCATION_HARDWARE", ShortName = "android.permission.LOCATION_HARDWARE", Description = "Allows an application to use location features in hardware, such as the geofencing api.")]
        LocationHardware,

        [Display(Name = "MANAGE_ACCOUNTS", ShortName = "android.permission.MANAGE_ACCOUNTS", Description = "Allows an application to manage the list of accounts in the AccountManager")]
        ManageAccounts,

        [Display(Name = "MANAGE_APP_TOKENS", ShortName = "android.permission.MANAGE_APP_TOKENS", Description = "Allows an application to manage (create, destroy, Z-order) application tokens in the window manager.")]
        ManageAppTokens,

        [Display(Name = "MANAGE_DOCUMENTS", ShortName = "android.permission.MANAGE_DOCUMENTS", Description = "Allows an application to manage access to documents, usually as part of a document picker.")]
        ManageDocuments,

        [Display(Name = "MASTER_CLEAR", ShortName = "android.permission.MASTER_CLEAR", Description = "Not for use by third-party applications.")]
        MasterClear,

        [Display(Name = "MEDIA_CONTENT_CONTROL", ShortName = "android.permission.MEDIA_CONTENT_CONTROL", Description = "Allows an application to know what content is playing and control its playback.")]
        MediaContentControl,

        [Display(Name = "MODIFY_AUDIO_SETTINGS", ShortName = "android.permission.MODIFY_AUDIO_SETTINGS", Description = "Allows an application to modify global audio settings")]
        ModifyAudioSettings,

        [Display(Name = "MODIFY_PHONE_STATE", ShortName = "android.permission.MODIFY_PHONE_STATE", Description = "Allows modification of the telephony state - power on, mmi, etc. Does not include placing calls.")]
        ModifyPhoneState,

        [Display(Name = "MOUNT_FORMAT_FILESYSTEMS", ShortName = "android.permission.MOUNT_FORMAT_FILESYSTEMS", Description = "Allows formatting file systems for removable storage.")]
        MountFormatFilesystems,

        [Display(Name = "MOUNT_UNMOUNT_FILESYSTEMS", ShortName = "android.permission.MOUNT_UNMOUNT_FILESYSTEMS", Description = "Allows mounting and unmounting file systems for removable storage.")]
        MountUnmountFilesystems,

        /// <summary>
        /// NFC becomes Nfc under the Pascal-case rule, and its value is 82. Acronyms are
        /// lower-cased after their first letter in every identifier here, for example TransmitIr
        /// and UseSip.
        /// </summary>
        [Display(Name = "NFC", ShortName = "android.permission.NFC", Description = "Allows applications to perform I/O operations over NFC")]
        Nfc,

        [Display(Name = "PERSISTENT_ACTIVITY", ShortName = "android.permission.PERSISTENT_ACTIVITY", Description = "Allow an application to make its activities persistent.")]
        PersistentActivity,

        [Display(Name = "PROCESS_OUTGOING_CALLS", ShortName = "android.permission.PROCESS_OUTGOING_CALLS", Description = "Allows an application to monitor, modify, or abort outgoing calls.")]
        ProcessOutgoingCalls,

        /// <summary>
        /// Read and write counterparts are not numerically adjacent: ReadCalendar is 85 and
        /// WriteCalendar is 137. No arithmetic maps one to the other, and a pairing must go through
        /// the Name strings.
        /// </summary>
        [Display(Name = "READ_CALENDAR", ShortName = "android.permission.READ_CALENDAR", Description = "Allows an application to read the user's calendar data.")]
        ReadCalendar,

        [Display(Name = "READ_CALL_LOG", ShortName = "android.permission.READ_CALL_LOG", Description = "Allows an application to read the user's call log.")]
        ReadCallLog,

        [Display(Name = "READ_CONTACTS", ShortName = "android.permission.READ_CONTACTS", Description = "Allows an application to read the user's contacts data.")]
        ReadContacts,

        [Display(Name = "READ_EXTERNAL_STORAGE", ShortName = "android.permission.READ_EXTERNAL_STORAGE", Description = "Allows an application to read from external storage.")]
        ReadExternalStorage,

        [Display(Name = "READ_FRAME_BUFFER", ShortName = "android.permission.READ_FRAME_BUFFER", Description = "Allows an application to take screen shots and more generally get access to the frame buffer data.")]
        ReadFrameBuffer,

        /// <summary>
        /// READ_HISTORY_BOOKMARKS carries the com.android.browser.permission prefix, shared with
        /// WRITE_HISTORY_BOOKMARKS. These are two of the ten entries whose ShortName does not start
        /// with android.permission.
        /// </summary>
        [Display(Name = "READ_HISTORY_BOOKMARKS", ShortName = "com.android.browser.permission.READ_HISTORY_BOOKMARKS", Description = "Allows an application to read (but not write) the user's browsing history and bookmarks.")]
        ReadHistoryBookmarks,

        [Display(Name = "READ_INPUT_STATE", ShortName = "android.permission.READ_INPUT_STATE", Description = "Allows an application to retrieve the current state of keys and switches.")]
        ReadInputState,

        [Display(Name = "READ_LOGS", ShortName = "android.permission.READ_LOGS", Description = "Allows an application to read the low-level system log files.")]
        ReadLogs,

        [Display(Name = "READ_PHONE_STATE", ShortName = "android.permission.READ_PHONE_STATE", Description = "Allows read only access to phone state.")]
        ReadPhoneState,

        [Display(Name = "READ_PROFILE", ShortName = "android.permission.READ_PROFILE", Description = "Allows an application to read the user's personal profile data.")]
        ReadProfile,

        [Display(Name = "READ_SMS", ShortName = "android.permission.READ_SMS", Description = "Allows an application to read SMS messages.")]
        ReadSms,

        [Display(Name = "READ_SOCIAL_STREAM", ShortName = "android.permission.READ_SOCIAL_STREAM", Description = "Allows an application to read from the user's social stream.")]
        ReadSocialStream,

        /// <summary>
        /// READ_SYNC_SETTINGS (98) precedes READ_SYNC_STATS (99) because SE sorts before ST. The
        /// two Names differ only after the fifth letter of the last word.
        /// </summary>
        [Display(Name = "READ_SYNC_SETTINGS", ShortName = "android.permission.READ_SYNC_SETTINGS", Description = "Allows applications to read the sync settings")]
        ReadSyncSettings,

        [Display(Name = "READ_SYNC_STATS", ShortName = "android.permission.READ_SYNC_STATS", Description = "Allows applications to read the sync stats")]
        ReadSyncStats,

        [Display(Name = "READ_USER_DICTIONARY", ShortName = "android.permission.READ_USER_DICTIONARY", Description = "Allows an application to read the user dictionary. This should really only be required by an IME, or a dictionary editor like the Settings app.")]
        ReadUserDictionary,

        [Display(Name = "READ_VOICEMAIL", ShortName = "com.android.voicemail.permission.READ_VOICEMAIL", Description = "Allows an application to read voicemails in the system.")]
        ReadVoicemail,

        [Display(Name = "REBOOT", ShortName = "android.permission.REBOOT", Description = "Required to be able to reboot the device.")]
        Reboot,

        [Display(Name = "RECEIVE_BOOT_COMPLETED", ShortName = "android.permission.RECEIVE_BOOT_COMPLETED", Description = "Allows an application to receive the ACTION_BOOT_COMPLETED that is broadcast after the system finishes booting. If you don't request this permission, you will not receive the broadcast at that time. Though holding this permission does not have any security implications, it can have a negative impact on the user experience by increasing the amount of time it takes the system to start and allowing applications to have themselves running without the user being aware of them. As such, you must explicitly declare your use of this facility to make that visible to the user.")]
        ReceiveBootCompleted,

        [Display(Name = "RECEIVE_MMS", ShortName = "android.permission.RECEIVE_MMS", Description = "Allows an application to monitor incoming MMS messages, to record or perform processing on them.")]
        ReceiveMms,

        [Display(Name = "RECEIVE_SMS", ShortName = "android.permission.RECEIVE_SMS", Description = "Allows an application to monitor incoming SMS messages, to record or perform processing on them.")]
        ReceiveSms,

        [Display(Name = "RECEIVE_WAP_PUSH", ShortName = "android.permission.RECEIVE_WAP_PUSH", Description = "Allows an application to monitor incoming WAP push messages.")]
        ReceiveWapPush,

        [Display(Name = "RECORD_AUDIO", ShortName = "android.permission.RECORD_AUDIO", Description = "Allows an application to record audio")]
        RecordAudio,

        [Display(Name = "REORDER_TASKS", ShortName = "android.permission.REORDER_TASKS", Description = "Allows an application to change the Z-order of tasks")]
        ReorderTasks,

        /// <summary>
        /// RESTART_PACKAGES still occupies value 104 even though its description refers to an API
        /// that is no longer supported. Removing the entry would lower every later value by one.
        /// </summary>
        [Display(Name = "RESTART_PACKAGES", ShortName = "android.permission.RESTART_PACKAGES", Description = "The restartPackage(String) API is no longer supported.")]
        RestartPackages,

        [Display(Name = "SEND_RESPOND_VIA_MESSAGE", ShortName = "android.permission.SEND_RESPOND_VIA_MESSAGE", Description = "Allows an application (Phone) to send a request to other applications to handle the respond-via-message action during incoming calls.")]
        SendRespondViaMessage,

        [Display(Name = "SEND_SMS", ShortName = "android.permission.SEND_SMS", Description = "Allows an application to send SMS messages.")]
        SendSms,

        [Display(Name = "SET_ACTIVITY_WATCHER", ShortName = "android.permission.SET_ACTIVITY_WATCHER", Description = "Allows an application to watch and control how activities are started globally in the system. Only for is in debugging (usually the monkey command).")]
        SetActivityWatcher,

        /// <summary>
        /// SET_ALARM uses the com.android.alarm.permission prefix, and it is the only entry with
        /// that prefix. Its value is 111.
        /// </summary>
        [Display(Name = "SET_ALARM", ShortName = "com.android.alarm.permission.SET_ALARM", Description = "Allows an application to broadcast an Intent to set an alarm for the user.")]
        SetAlarm,

        [Display(Name = "SET_ALWAYS_FINISH", ShortName = "android.permission.SET_ALWAYS_FINISH", Description = "Allows an application to control whether activities are immediately finished when put in the background.")]
        SetAlwaysFinish,

        [Display(Name = "SET_ANIMATION_SCALE", ShortName = "android.permission.SET_ANIMATION_SCALE", Description = "Modify the global animation scaling factor.")]
        SetAnimationScale,

        [Display(Name = "SET_DEBUG_APP", ShortName = "android.permission.SET_DEBUG_APP", Description = "Configure an application for debugging.")]
        SetDebugApp,

        [Display(Name = "SET_ORIENTATION", ShortName = "android.permission.SET_ORIENTATION", Description = "Allows low-level access to setting the orientation (actually rotation) of the screen.")]
        SetOrientation,

        [Display(Name = "SET_POINTER_SPEED", ShortName = "android.permission.SET_POINTER_SPEED", Description = "Allows low-level access to setting the pointer speed.")]
        SetPointerSpeed,

        /// <summary>
        /// SET_PREFERRED_APPLICATIONS, like RESTART_PACKAGES, describes itself as no longer useful
        /// but keeps its slot (116). Its presence fixes the numbering of everything after it.
        /// </summary>
        [Display(Name = "SET_PREFERRED_APPLICATIONS", ShortName = "android.permission.SET_PREFERRED_APPLICATIONS", Description = "No longer useful, see addPackageToPreferred(String) for details.")]
        SetPreferredApplications,

        [Display(Name = "SET_PROCESS_LIMIT", ShortName = "android.permission.SET_PROCESS_LIMIT", Description = "Allows an application to set the maximum number of (not needed) application processes that can be running.")]
        SetProcessLimit,

        /// <summary>
        /// SET_TIME (118) comes before SET_TIME_ZONE (119) because a Name that is a prefix of
        /// another sorts first. The same rule orders SET_WALLPAPER before SET_WALLPAPER_HINTS.
        /// </summary>
        [Display(Name = "SET_TIME", ShortName = "android.permission.SET_TIME", Description = "Allows applications to set the system time.")]
        SetTime,

        [Display(Name = "SET_TIME_ZONE", ShortName = "android.permission.SET_TIME_ZONE", Description = "Allows applications to set the system time zone")]
        SetTimeZone,

        [Display(Name = "SET_WALLPAPER", ShortName = "android.permission.SET_WALLPAPER", Description = "Allows applications to set the wallpaper")]
        SetWallpaper,

        [Display(Name = "SET_WALLPAPER_HINTS", ShortName = "android.permission.SET_WALLPAPER_HINTS", Description = "Allows applications to set the wallpaper hints")]
        SetWallpaperHints,

        [Display(Name = "SIGNAL_PERSISTENT_PROCESSES", ShortName = "android.permission.SIGNAL_PERSISTENT_PROCESSES", Description = "Allow an application to request that a signal be sent to all persistent processes.")]
        SignalPersistentProcesses,

        [Display(Name = "STATUS_BAR", ShortName = "android.permission.STATUS_BAR", Description = "Allows an application to open, close, or disable the status bar and its icons.")]
        StatusBar,

        /// <summary>
        /// SUBSCRIBED_FEEDS_READ (127) and SUBSCRIBED_FEEDS_WRITE (128) are adjacent. Unlike the
        /// READ_ and WRITE_ pairs, whose verb comes first, here the verb comes last in the Name,
        /// which keeps the pair together in the alphabetical order.
        /// </summary>
        [Display(Name = "SUBSCRIBED_FEEDS_READ", ShortName = "android.permission.SUBSCRIBED_FEEDS_READ", Description = "Allows an application to allow access the subscribed feeds ContentProvider.")]
        SubscribedFeedsRead,

        [Display(Name = "SUBSCRIBED_FEEDS_WRITE", ShortName = "android.permission.SUBSCRIBED_FEEDS_WRITE", Description = "Subscribed Feeds Write")]
        SubscribedFeedsWrite,

        [Display(Name = "SYSTEM_ALERT_WINDOW", ShortName = "android.permission.SYSTEM_ALERT_WINDOW", Description = "Allows an application to open windows using the type TYPE_SYSTEM_ALERT, shown on top of all other applications. Very few applications should use this permission; these windows are intended for system-level interaction with the user.")]
        SystemAlertWindow,

        /// <summary>
        /// TRANSMIT_IR becomes TransmitIr, again lower-casing the second letter of a two-letter
        /// acronym. The value is 131.
        /// </summary>
        [Display(Name = "TRANSMIT_IR", ShortName = "android.permission.TRANSMIT_IR", Description = "Allows using the device's IR transmitter, if available.")]
        TransmitIr,

        [Display(Name = "UNINSTALL_SHORTCUT", ShortName = "com.android.launcher.permission.UNINSTALL_SHORTCUT", Description = "Allows an application to uninstall a shortcut in Launcher.")]
        UninstallShortcut,

        [Display(Name = "UPDATE_DEVICE_STATS", ShortName = "android.permission.UPDATE_DEVICE_STATS", Description = "Allows an application to update device statistics.")]
        UpdateDeviceStats,

        /// <summary>
        /// USE_CREDENTIALS (134) and USE_SIP (135) are consecutive because C precedes S after the
        /// shared USE_ prefix.
        /// </summary>
        [Display(Name = "USE_CREDENTIALS", ShortName = "android.permission.USE_CREDENTIALS", Description = "Allows an application to request authtokens from the AccountManager")]
        UseCredentials,

        [Display(Name = "USE_SIP", ShortName = "android.permission.USE_SIP", Description = "Allows an application to use SIP service")]
        UseSip,

        [Display(Name = "VIBRATE", ShortName = "android.permission.VIBRATE", Description = "Allows access to the vibrator")]
        Vibrate,

        [Display(Name = "WAKE_LOCK", ShortName = "android.permission.WAKE_LOCK", Description = "Allows using PowerManager WakeLocks to keep processor from sleeping or screen from dimming")]
        WakeLock,

        [Display(Name = "WRITE_APN_SETTINGS", ShortName = "android.permission.WRITE_APN_SETTINGS", Description = "Allows applications to write the apn settings.")]
        WriteApnSettings,

        [Display(Name = "WRITE_CALENDAR", ShortName = "android.permission.WRITE_CALENDAR", Description = "Allows an application to write (but not read) the user's calendar data.")]
        WriteCalendar,

        [Display(Name = "WRITE_CALL_LOG", ShortName = "android.permission.WRITE_CALL_LOG", Description = "Allows an application to write (but not read) the user's contacts data.")]
        WriteCallLog,

        [Display(Name = "WRITE_CONTACTS", ShortName = "android.permission.WRITE_CONTACTS", Description = "Allows an application to write (but not read) the user's contacts data.")]
        WriteContacts,

        [Display(Name = "WRITE_EXTERNAL_STORAGE", ShortName = "android.permission.WRITE_EXTERNAL_STORAGE", Description = "Allows an application to write to external storage.")]
        WriteExternalStorage,

        /// <summary>
        /// WRITE_GSERVICES becomes WriteGservices. The Pascal-case rule treats GSERVICES as one
        /// word and keeps only its first letter upper case. The value is 141.
        /// </summary>
        [Display(Name = "WRITE_GSERVICES", ShortName = "android.permission.WRITE_GSERVICES", Description = "Allows an application to modify the Google service map.")]
        WriteGservices,

        [Display(Name = "WRITE_HISTORY_BOOKMARKS", ShortName = "com.android.browser.permission.WRITE_HISTORY_BOOKMARKS", Description = "Allows an application to write (but not read) the user's browsing history and bookmarks.")]
        WriteHistoryBookmarks,

        [Display(Name = "WRITE_PROFILE", ShortName = "android.permission.WRITE_PROFILE", Description = "Allows an application to write (but not read) the user's personal profile data.")]
        WriteProfile,

        /// <summary>
        /// WRITE_SECURE_SETTINGS (144) sorts before WRITE_SETTINGS (145) because C precedes T after
        /// WRITE_SE. The descriptions distinguish the secure settings from the plain system
        /// settings.
        /// </summary>
        [Display(Name = "WRITE_SECURE_SETTINGS", ShortName = "android.permission.WRITE_SECURE_SETTINGS", Description = "Allows an application to read or write the secure system settings.")]
        WriteSecureSettings,

        [Display(Name = "WRITE_SETTINGS", ShortName = "android.permission.WRITE_SETTINGS", Description = "Allows an application to read or write the system settings.")]
        WriteSettings,

        [Display(Name = "WRITE_SMS", ShortName = "android.permission.WRITE_SMS", Description = "Allows an application to write SMS messages.")]
        WriteSms,

        [Display(Name = "WRITE_SOCIAL_STREAM", ShortName = "android.permission.WRITE_SOCIAL_STREAM", Description = "Allows an application to write (but not read) the user's social stream data.")]
        WriteSocialStream,

        [Display(Name = "WRITE_SYNC_SETTINGS", ShortName = "android.permission.WRITE_SYNC_SETTINGS", Description = "Allows applications to write the sync settings")]
        WriteSyncSettings,

        [Display(Name = "WRITE_USER_DICTIONARY", ShortName = "android.permission.WRITE_USER_DICTIONARY", Description = "Allows an application to write to the user dictionary.")]
        WriteUserDictionary,

        /// <summary>
        /// WriteVoicemail is the last member, value 150, and carries the
        /// com.android.voicemail.permission prefix. A member appended after it would take 151
        /// without disturbing any existing value. It would first need a comma after WriteVoicemail,
        /// since the final entry has none.
        /// </summary>
        [Display(Name = "WRITE_VOICEMAIL", ShortName = "com.android.voicemail.permission.WRITE_VOICEMAIL", Description = "Allows an application to modify and remove existing voicemails in the system.")]
        WriteVoicemail
    }
}
