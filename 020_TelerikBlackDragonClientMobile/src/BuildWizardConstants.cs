/*
 * Base URI for 200x200 QR code images; the data to encode goes after the trailing chl=.
 */
namespace Telerik.BlackDragon.Client.Mobile
{
    public static class BuildWizardConstants
    {
        public const string QRCodeGeneratorUri = "http://chart.googleapis.com/chart?cht=qr&chs=200x200&chld=M|0&chl=";
    }
}
