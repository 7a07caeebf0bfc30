/*
 * Checks that a numeric QR code requested at version 1 with level L moves to version 2, with a
 * 25-module side, when given 42 digits.
 */
using QRClassLibrary;
using QRClassLibrary.Modes;
using Xunit;

namespace Telerik.BlackDragon.Tests.DataVisualization
{
    public class QRCodeTests
    {
        [Fact]
        public void TextLongerThanTheRequestedVersionHoldsMovesToALargerVersion()
        {
            var code = new QRCode(CodeMode.Numeric, 1, ErrorCorrectionLevel.L, ECIMode.None, FNC1Mode.None, string.Empty);

            code.EncodeData(new string('7', 42));

            Assert.Equal(2, code.Version);
            Assert.Equal(25, code.VersionDimension);
        }
    }
}
