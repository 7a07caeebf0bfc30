/*
 * Holds the Windows Phone 8.0 and 8.1 version numbers as shared static values.
 */
namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone
{
    using System;

    public static class WPConstants
    {
        public static Version WPVersion8 = new Version(8, 0); 
        public static Version WPVersion81 = new Version(8, 1);
    }
}
