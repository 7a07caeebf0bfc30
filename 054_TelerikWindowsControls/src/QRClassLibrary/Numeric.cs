using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QRClassLibrary
{
    internal class Numeric : Symbology2D
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the Numeric class
        /// </summary>
        public Numeric()
        {
            CharSet = new List<char>();
            CharSet.Add('0');
            CharSet.Add('1');
            CharSet.Add('2');
            CharSet.Add('3');
            CharSet.Add('4');
            CharSet.Add('5');
            CharSet.Add('6');
            CharSet.Add('7');
            CharSet.Add('8');
            CharSet.Add('9');
        }
        #endregion Constructors

        #region Methods

        /// <summary>
        /// Validates input data for Numeric
        /// </summary>
        /// <param name="valueToValidate">Input data</param>
        /// <returns>Returns a string containing the valid part of the input data. it returns an empty string if whole input data is invalid</returns>
        public string ValidateData(string valueToValidate)
        {
            StringBuilder str = new StringBuilder();
            foreach (char c in valueToValidate)
            {
                //if allowed charset contains this character then it is valid
                if (this.CharSet.Contains(c))
                { str.Append(c); }
            }
            return str.ToString();
        }

        /// <summary>
        /// Encodes input data for Numeric
        /// </summary>
        /// <param name="dataToEncode">Input data</param>
        /// <returns>A Dictionary containing encoded chunks of input data</returns>
        /// <remarks>Encoding is being done according to http://en.wikipedia.org/wiki/File:Numeric_ID.png . The bahavior is not similar to http://en.wikipedia.org/wiki/File:Qrsixteennumeric.png </remarks>
        public Dictionary<int, string> EncodeData(string dataToEncode)
        {
            Dictionary<int, string> binaryResult = new Dictionary<int, string>();

            EncodeSectionData(binaryResult, dataToEncode);

            return binaryResult;
        }

        /// <summary>
        /// Three digits take 10 bits (999 &lt; 1024), a trailing pair 7 bits (99 &lt; 128) and a
        /// trailing single digit 4 bits (9 &lt; 16). For example, "12345" gives "0001111011" for
        /// 123 and "0101101" for 45.
        /// </summary>
        private void EncodeSectionData(Dictionary<int, string> binaryResult, string rawData)
        {
            int dec;
            string data;
            string strBinary;
            //if all data is not handled, keep on handling it
            if (rawData.Length >= 3)
            {
                data = rawData.Substring(0, 3);
                rawData = rawData.Substring(3);
                dec = int.Parse(data);
                strBinary = Convert.ToString(dec, 2);
                strBinary = strBinary.PadLeft(10, '0');
                // Keys come from the running count, so codewords stay in input order. The
                // recursion goes one level deeper per three digits, so depth grows with input
                // length.
                binaryResult.Add(binaryResult.Count, strBinary);

                EncodeSectionData(binaryResult, rawData);
            }
            //if rawData is 2 digits encode it
            else if (rawData.Length == 2)
            {
                data = rawData;
                dec = int.Parse(data);
                strBinary = Convert.ToString(dec, 2);
                strBinary = strBinary.PadLeft(7, '0');
                binaryResult.Add(binaryResult.Count, strBinary);
            }
            //if rawData is one digit encode it
            else if (rawData.Length == 1)
            {
                data = rawData;
                dec = int.Parse(data);
                strBinary = Convert.ToString(dec, 2);
                strBinary = strBinary.PadLeft(4, '0');
                binaryResult.Add(binaryResult.Count, strBinary);
            }
            //if nothing left and result is empty then add a codeword of 000
            else if (binaryResult.Count == 0)
            {
                // This is reached only when the whole input was empty; after a three-digit group
                // the count is already non-zero. Empty input therefore still yields one 4-bit
                // codeword of zeros.
                strBinary = Convert.ToString(000, 2);
                strBinary = strBinary.PadLeft(4, '0');
                binaryResult.Add(binaryResult.Count, strBinary);
            }
        }
        #endregion Methods
    }
}
