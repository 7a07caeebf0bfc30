/*
 * Turns text into 8-bit chunks through two position-matched lists loaded in the constructor. Each
 * character's hex code is found in UnicodeValues, and the EncodedValues entry at that same index
 * is parsed as hex and written in binary. ValidateData keeps just the characters whose code is
 * present.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace QRClassLibrary
{
    internal class Windows1252 : ECIBase
    {

        #region Fields
        private const int ValidEncStep = 2;
        private const int ValidUniStep = 4;
        private const string EncPath = "Windows1252Enc.txt";
        private const string UniPath = "Windows1252Uni.txt";
        #endregion Fields

        #region Constructors
        public Windows1252()
        {
            EncodedValues = QRCodePortable.ISO.BarcodeResources.GetEncodedValues(EncPath, ValidEncStep);
            UnicodeValues = QRCodePortable.ISO.BarcodeResources.GetEncodedValues(UniPath, ValidUniStep);
        }
        #endregion Constructors

        #region Methods
        public Dictionary<int, string> EncodeData(string dataToEncode)
        {
            Dictionary<int, string> binaryResult = new Dictionary<int, string>();
            for (int i = 0; i < dataToEncode.Length; i++)
            {
                // The lookup key is the code in upper-case hex, left-padded to four digits, so
                // (char)0x41 gives "0041".
                var unicodeIndex = UnicodeValues.IndexOf(Convert.ToString(dataToEncode[i], 16).ToUpper().PadLeft(4, '0'));
                // Unmatched characters produce no entry, and the result keeps input positions as
                // keys. With the middle of three characters unmatched, the keys are 0 and 2.
                if (unicodeIndex != -1)
                {
                    int dec = int.Parse(EncodedValues[unicodeIndex], NumberStyles.HexNumber);
                    // An entry "C0" gives 192, which is written as "11000000".
                    binaryResult.Add(i, Convert.ToString(dec, 2).PadLeft(8, '0'));
                }
            }
            return binaryResult;
        }

        public string ValidateData(string valueToValidate)
        {
            StringBuilder str = new StringBuilder();
            for (int i = 0; i < valueToValidate.Length; i++)
            {
                var item = (int)valueToValidate[i];
                if (this.UnicodeValues.Contains(Convert.ToString(item, 16).ToUpper().PadLeft(4, '0')))
                {
                    str.Append(valueToValidate[i]);
                }
            }
            return str.ToString();
        } 
        #endregion Methods
    }

}
