/*
 * Encodes text as 8-bit chunks using two lists that the constructor loads and that are matched by
 * index. A character's hex code is located in UnicodeValues, and the EncodedValues item at the
 * same index is read as hex and emitted in binary. ValidateData retains only characters whose code
 * is listed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace QRClassLibrary
{
    internal class Windows1256 : ECIBase
    {
        #region Fields
        private const int ValidEncStep = 2;
        private const int ValidUniStep = 4;
        private const string EncPath = "Windows1256Enc.txt";
        private const string UniPath = "Windows1256Uni.txt";
        #endregion Fields

        #region Constructors
        public Windows1256()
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
                // Characters are looked up as upper-case hex padded to four digits, so (char)0x41
                // becomes "0041".
                var unicodeIndex = UnicodeValues.IndexOf(Convert.ToString(dataToEncode[i], 16).ToUpper().PadLeft(4, '0'));
                // Characters not found add nothing, and keys stay at input positions. If the
                // second of three characters is not found, the keys are 0 and 2.
                if (unicodeIndex != -1)
                {
                    int dec = int.Parse(EncodedValues[unicodeIndex], NumberStyles.HexNumber);
                    // An entry "C0" is read as 192 and written as "11000000".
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
