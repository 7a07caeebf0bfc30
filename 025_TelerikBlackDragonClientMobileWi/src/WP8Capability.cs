/*
 * Lists the Windows Phone 8 capabilities as an enum whose members each carry a DisplayAttribute,
 * where Name gives a readable label, ShortName the ID_CAP_ identifier string, and Description a
 * sentence on what the capability grants. The enum holds no logic, so code that shows or emits a
 * capability has to read these attributes through reflection on the member's field.
 */
using System.ComponentModel.DataAnnotations;

namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone
{
    /// <summary>
    /// No member sets an explicit value, so numbers run from 0 in declaration order: Appointments
    /// is 0, Contacts 1, and WebBrowserComponent, the 25th member, is 24. Inserting or reordering
    /// members shifts every later number, so any stored integer would then name a different
    /// capability.
    /// </summary>
    public enum WP8Capability
    {
        /// <summary>
        /// Members follow the alphabetical order of their ShortName, so a new capability placed to
        /// keep that order still changes the numbers of all members after it.
        /// </summary>
        [Display( Name = "Appointments", ShortName = "ID_CAP_APPOINTMENTS", Description = "Provides access to appointment data." )]
        Appointments,

        [Display( Name = "Contacts", ShortName = "ID_CAP_CONTACTS", Description = "Provides access to contacts data." )]
        Contacts,

        /// <summary>
        /// ShortName is not always Name upper-cased with underscores: Gamer Services becomes
        /// ID_CAP_GAMERSERVICES with no separator, as Phone Dialer does later, so the identifier
        /// cannot be derived from Name.
        /// </summary>
        [Display( Name = "Gamer Services", ShortName = "ID_CAP_GAMERSERVICES", Description = "Provides access to Xbox LIVE services. This capability must be disclosed because an app could share data with Xbox." )]
        GamerServices,

        [Display( Name = "Identity Device", ShortName = "ID_CAP_IDENTITY_DEVICE", Description = "Provides access to device-specific information such as a unique device ID, or the manufacturer or model name." )]
        IdentityDevice,

        [Display( Name = "Identity User", ShortName = "ID_CAP_IDENTITY_USER", Description = "Gives an app the ability to use an anonymous Microsoft account to identify the user.")]
        IdentityUser,

        [Display( Name = "ISV Camera", ShortName = "ID_CAP_ISV_CAMERA", Description = "Provides access to the rear (primary) camera or front-facing camera." )]
        IsvCamera,

        [Display( Name = "Location", ShortName = "ID_CAP_LOCATION", Description = "Provides access to location services." )]
        Location,

        [Display( Name = "Map", ShortName = "ID_CAP_MAP", Description = "Provides access to mapping functionality." )]
        Map,

        [Display( Name = "Medialib Audio", ShortName = "ID_CAP_MEDIALIB_AUDIO", Description = "Provides read-only access to audio items, including lists of audio items and audio item properties such as title and description, in the media library. It also provides the ability to add or delete songs. Delete operations display an additional prompt to the user." )]
        MedialibAudio,

        [Display( Name = "Medialib Photo", ShortName = "ID_CAP_MEDIALIB_PHOTO", Description = "Provides read-only access to photos in the media library, and photo properties, such as category. It also gives an app the ability to save photos in the Camera Roll and Saved Pictures folders." )]
        MedialibPhoto,

        /// <summary>
        /// Descriptions may run to several sentences and contain curly apostrophes, as here and in
        /// the Microphone entry, so they are not plain ASCII text.
        /// </summary>
        [Display( Name = "Medialib Playback", ShortName = "ID_CAP_MEDIALIB_PLAYBACK", Description = "Provides read/write access to media items that are currently playing. It also gives an app the ability to add media items to the History, Favorites, and New collections. Also supports background and foreground playback from an app’s isolated storage using the MediaElement control." )]
        MedialibPlayback,

        [Display( Name = "Microphone", ShortName = "ID_CAP_MICROPHONE", Description = "Provides access to the phone’s microphone. An app with this capability can record without a visual indication that the microphone is recording." )]
        Microphone,

        /// <summary>
        /// The Gamer Services, Networking, Push Notification and Web Browser Component descriptions
        /// say the capability must be disclosed, but the enum has no separate flag for that.
        /// </summary>
        [Display( Name = "Networking", ShortName = "ID_CAP_NETWORKING", Description = "Provides access to network services. This capability must be disclosed because an app could incur charges when a phone is roaming." )]
        Networking,

        [Display( Name = "Phone Dialer", ShortName = "ID_CAP_PHONEDIALER", Description = "Provides the ability to use the PhoneCallTask API." )]
        PhoneDialer,

        [Display( Name = "Proximity", ShortName = "ID_CAP_PROXIMITY", Description = "Provides access to Near Field Communication (NFC) services." )]
        Proximity,

        [Display( Name = "Push Notification", ShortName = "ID_CAP_PUSH_NOTIFICATION", Description = "Provides the ability to receive push notifications from an internet service. This capability must be disclosed because an app could incur roaming charges." )]
        PushNotification,

        [Display( Name = "Removable Storage", ShortName = "ID_CAP_REMOVABLE_STORAGE", Description = "Provides access to data storage on an external storage component, such as an SD card." )]
        RemovableStorage,

        [Display( Name = "Ringtone Add", ShortName = "ID_CAP_RINGTONE_ADD", Description = "Provides the ability to add ringtones to the phone." )]
        RingtoneAdd,

        [Display( Name = "Sensors", ShortName = "ID_CAP_SENSORS", Description = "Provides access to any Windows Phone sensor." )]
        Sensors,

        [Display( Name = "Speech Recognition", ShortName = "ID_CAP_SPEECH_RECOGNITION", Description = "Provides access to speech recognition and text-to-speech (TTS) services." )]
        SpeechRecognition,

        [Display( Name = "VOIP", ShortName = "ID_CAP_VOIP", Description = "Provides access to voice over IP (VoIP) calling services." )]
        Voip,

        [Display( Name = "Wallet", ShortName = "ID_CAP_WALLET", Description = "Provides access to interactions with Wallet such as saving, updating, and deleting deals, membership cards, and payment instruments." )]
        Wallet,

        /// <summary>
        /// Wallet, Wallet Payment Instruments and Wallet Secure Element are separate members with
        /// their own identifiers; by its description this one excludes secure-element access, which
        /// needs the next member.
        /// </summary>
        [Display( Name = "Wallet Payment Instruments", ShortName = "ID_CAP_WALLET_PAYMENTINSTRUMENTS", Description = "Provides access to Wallet payment instruments such as credit and debit cards. Doesn’t grant access to the secure element for secure NFC transactions." )]
        WalletPaymentInstruments,

        [Display( Name = "Wallet Secure Element", ShortName = "ID_CAP_WALLET_SECUREELEMENT", Description = "Provides access to a Wallet secure element for secure NFC transactions." )]
        WalletSecureElement,

        /// <summary>
        /// The comma after the last member is legal C#, so a member can be appended below without
        /// touching this line, and appending keeps all existing numbers, unlike insertion.
        /// </summary>
        [Display( Name = "Web Browser Component", ShortName = "ID_CAP_WEBBROWSERCOMPONENT", Description = "Provides access to a web browser component. This capability must be disclosed because an app could use scripting, which introduces security risks." )]
        WebBrowserComponent,
    }
}
