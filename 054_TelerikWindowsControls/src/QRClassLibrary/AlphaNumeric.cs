using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QRClassLibrary
{
    /// <summary>
    /// Represents the alphanumeric 2d symbology
    /// </summary>
    internal class AlphaNumeric : Symbology2D
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the AlphaNumeric class
        /// </summary>
        public AlphaNumeric()
        {
            //Initialize corresponding mapping according to http://en.wikipedia.org/wiki/QR_code
            Encoding = new Dictionary<char, string>();


            // Each value is the character's position in the 45-character alphanumeric set (0 to
            // 44). The pairing below multiplies by 45, so values must stay below 45 and the order
            // must not change.
            Encoding.Add('0', "0");
            Encoding.Add('1', "1");
            Encoding.Add('2', "2");
            Encoding.Add('3', "3");
            Encoding.Add('4', "4");

            Encoding.Add('5', "5");
            Encoding.Add('6', "6");
            Encoding.Add('7', "7");
            Encoding.Add('8', "8");
            Encoding.Add('9', "9");

            Encoding.Add('A', "10");
            Encoding.Add('B', "11");
            Encoding.Add('C', "12");
            Encoding.Add('D', "13");
            Encoding.Add('E', "14");

            Encoding.Add('F', "15");
            Encoding.Add('G', "16");
            Encoding.Add('H', "17");
            Encoding.Add('I', "18");
            Encoding.Add('J', "19");

            Encoding.Add('K', "20");
            Encoding.Add('L', "21");
            Encoding.Add('M', "22");
            Encoding.Add('N', "23");
            Encoding.Add('O', "24");

            Encoding.Add('P', "25");
            Encoding.Add('Q', "26");
            Encoding.Add('R', "27");
            Encoding.Add('S', "28");
            Encoding.Add('T', "29");

            Encoding.Add('U', "30");
            Encoding.Add('V', "31");
            Encoding.Add('W', "32");
            Encoding.Add('X', "33");
            Encoding.Add('Y', "34");

            Encoding.Add('Z', "35");
            Encoding.Add(' ', "36");
            Encoding.Add('$', "37");
            Encoding.Add('%', "38");
            Encoding.Add('*', "39");

            Encoding.Add('+', "40");
            Encoding.Add('-', "41");
            Encoding.Add('.', "42");
            Encoding.Add('/', "43");
            Encoding.Add(':', "44");
        }
        #endregion Constructors

        #region Methods

        /// <summary>
        /// Validates input data for AlphaNumeric
        /// </summary>
        /// <param name="valueToValidate">Input data</param>
        /// <returns>Returns a string containing the valid part of the input data. it returns an empty string if whole input data is invalid</returns>
        public string ValidateData(string valueToValidate)
        {
            // Lower-case letters are kept in upper-case form, and the returned string is
            // upper-case. EncodeData has no such step and throws KeyNotFoundException on any
            // character missing from Encoding, so callers must validate first.
            valueToValidate = valueToValidate.ToUpper();
            StringBuilder str = new StringBuilder();
            foreach (char c in valueToValidate)
            {
                //if allowed charset contains this character then it is valid
                if (this.Encoding.ContainsKey(c))
                { str.Append(c); }
            }
            return str.ToString();
        }

        /// <summary>
        /// Encodes input data for AlphaNumeric
        /// </summary>
        /// <param name="dataToEncode">Input data</param>
        /// <returns>A Dictionary containing encoded chunks of input data</returns>
        /// <remarks>Encoding is being done according to http://en.wikipedia.org/wiki/File:Qrsixteenalphanum.png </remarks>
        public Dictionary<int, string> EncodeData(string dataToEncode)
        {
            // Only an odd-length input leaves a single character in the last codeword, which then
            // gets 6 bits instead of 11. Empty input yields an empty result.
            bool isOdd = (dataToEncode.Length % 2 != 0) ? true : false;
            //this is the map of characters to their values based on the defined mapping
            Dictionary<int, string> charMap = new Dictionary<int, string>();
            //this is a list containing the two-by-two calculations
            List<int> codewords = new List<int>();
            //this is the final output
            Dictionary<int, string> binaryResult = new Dictionary<int, string>();

            //encode characters based on defined mapping
            foreach (char c in dataToEncode)
            { charMap.Add(charMap.Count, Encoding[c]); }

            //pair data and calcualte accordingly	
            for (int i = 0; i < charMap.Count; i = i + 2)
            {
                int first = int.Parse(charMap[i]);
                //if there are two characters to the right, take the value of the first and the second and calculate
                if (i + 1 <= charMap.Count - 1)
                {
                    int second = int.Parse(charMap[i + 1]);

                    // A pair's largest value is 44*45+44 = 2024, which fits in 11 bits (max 2047).
                    // For example, "AC" gives 10*45+12 = 462, stored as "00111001110".
                    int codevalue = 45 * first + second;

                    codewords.Add(codevalue);
                }
                //if there is only one character to the right, take its value as the codeword
                else
                { codewords.Add(first); }
            }

            //Convert encoded codewords to binary
            for (int i = 0; i < codewords.Count; i++)
            {
                // A lone final character is at most 44, so its 6 bits (max 63) always suffice.
                string strBinary = Convert.ToString(codewords[i], 2);

                //if data length is odd and you reached the last codeword, padd it with 6 zeros
                //otherwise padd it with 11 zeros
                if (isOdd && i == codewords.Count - 1)
                { binaryResult.Add(i, strBinary.PadLeft(6, '0')); }
                else
                { binaryResult.Add(i, strBinary.PadLeft(11, '0')); }
            }

            return binaryResult;
        } 
        #endregion Methods
    }
}
