using Telerik.Windows.Controls.Barcode;
using Xunit;

namespace Telerik.BlackDragon.Tests.Barcode
{
    public class Symbology1DTests
    {
        /// <summary>
        /// 4006381333931 is a valid EAN-13: the encoder finds its check digit, takes the first digit (4) into the
        /// L/G parity of the left half (LGLLGG) and writes the right half in R form.
        /// </summary>
        [Fact]
        public void Ean13GetsItsCheckDigitAndFirstDigitParity()
        {
            var ean = new EAN13();

            string modules = ean.GetEncoding("400638133393");

            Assert.Equal("1", ean.CheckSum);
            Assert.Equal("4", ean.LeadingTextboxText);
            Assert.Equal("333931", ean.RightTextboxText);
            Assert.Equal(84, modules.Length);
            Assert.Equal("0001101" + "0100111", modules.Substring(0, 14));
            Assert.Equal("1100110", modules.Substring(77));
        }

        /// <summary>
        /// Code 128: "AB" goes in code set B (start 104), the check value is (104 + 1*33 + 2*34) mod 103 = 102, and the
        /// symbol ends with the stop value and the closing bar.
        /// </summary>
        [Fact]
        public void Code128WritesStartCheckAndStop()
        {
            var code = new Code128 { CalculateCheckSum = true };

            string modules = code.GetEncoding("AB");

            Assert.Equal("102", code.CheckSum);
            Assert.Equal(code.EncodingTable[104], modules.Substring(0, 11));
            Assert.Equal(code.EncodingTable[102], modules.Substring(33, 11));
            Assert.Equal(code.EncodingTable[106] + "11", modules.Substring(44));
        }

        /// <summary>
        /// UPC-E 123456 (number system 0) stands for UPC-A 01234500006, whose check digit 5 picks the parity GLLGGL.
        /// </summary>
        [Fact]
        public void UpceCheckDigitComesFromTheExpandedNumber()
        {
            var upce = new UPCE();

            string modules = upce.GetEncoding("123456");

            Assert.Equal("5", upce.CheckSum);
            Assert.Equal(EANBase.GCodes[1], modules.Substring(0, 7));
            Assert.Equal(EANBase.LCodes[2], modules.Substring(7, 7));
        }
    }
}
