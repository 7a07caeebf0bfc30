/*
 * Turns text into 8-bit chunks for byte mode. The constructor fills the inherited Encoding map
 * from characters to decimal value strings. ValidateData keeps only characters that are keys of
 * that map, and EncodeData looks up each character and writes its value as an 8-digit binary
 * string. EncodeData indexes the map directly, so input should go through ValidateData first,
 * because a character outside the map raises KeyNotFoundException. The two methods share only the
 * map, which the constructor builds once and this class does not change afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QRClassLibrary
{
    internal class ByteMode : Symbology2D
    {
        #region Constructors
        /// <summary>
        /// Dictionary.Add throws ArgumentException on a repeated key, so each character may appear
        /// only once. Most entries map a character to its own code written in decimal, for example
        /// (char)65 to "65". The exceptions are (char)0xA5 to "92", (char)0xAF to "126", and the
        /// run from 0xFF61 to 0xFF9F, which maps to "161" through "223", each step of one in the
        /// character adding one to the value.
        /// </summary>
        internal ByteMode()
        {
            Encoding = new Dictionary<char, string>();

            // Codes 13 and 10 are the only keys below 32, so ValidateData drops every other code
            // under 32.
            Encoding.Add((char)13, "13");
            Encoding.Add((char)10, "10");
            Encoding.Add((char)32, "32");
            Encoding.Add((char)33, "33");
            Encoding.Add((char)34, "34");
            Encoding.Add((char)35, "35");
            Encoding.Add((char)36, "36");
            Encoding.Add((char)37, "37");
            Encoding.Add((char)38, "38");
            Encoding.Add((char)39, "39");
            Encoding.Add((char)40, "40");
            Encoding.Add((char)41, "41");
            Encoding.Add((char)42, "42");
            Encoding.Add((char)43, "43");
            Encoding.Add((char)44, "44");
            Encoding.Add((char)45, "45");
            Encoding.Add((char)46, "46");
            Encoding.Add((char)47, "47");
            Encoding.Add((char)48, "48");
            Encoding.Add((char)49, "49");
            Encoding.Add((char)50, "50");
            Encoding.Add((char)51, "51");
            Encoding.Add((char)52, "52");
            Encoding.Add((char)53, "53");
            Encoding.Add((char)54, "54");
            Encoding.Add((char)55, "55");
            Encoding.Add((char)56, "56");
            Encoding.Add((char)57, "57");
            Encoding.Add((char)58, "58");
            Encoding.Add((char)59, "59");
            Encoding.Add((char)60, "60");
            Encoding.Add((char)61, "61");
            Encoding.Add((char)62, "62");
            Encoding.Add((char)63, "63");
            Encoding.Add((char)64, "64");
            Encoding.Add((char)65, "65");
            Encoding.Add((char)66, "66");
            Encoding.Add((char)67, "67");
            Encoding.Add((char)68, "68");
            Encoding.Add((char)69, "69");
            Encoding.Add((char)70, "70");
            Encoding.Add((char)71, "71");
            Encoding.Add((char)72, "72");
            Encoding.Add((char)73, "73");
            Encoding.Add((char)74, "74");
            Encoding.Add((char)75, "75");
            Encoding.Add((char)76, "76");
            Encoding.Add((char)77, "77");
            Encoding.Add((char)78, "78");
            Encoding.Add((char)79, "79");
            Encoding.Add((char)80, "80");
            Encoding.Add((char)81, "81");
            Encoding.Add((char)82, "82");
            Encoding.Add((char)83, "83");
            Encoding.Add((char)84, "84");
            Encoding.Add((char)85, "85");
            Encoding.Add((char)86, "86");
            Encoding.Add((char)87, "87");
            Encoding.Add((char)88, "88");
            Encoding.Add((char)89, "89");
            Encoding.Add((char)90, "90");
            Encoding.Add((char)91, "91");
            // No key is (char)92. The value "92" is reached from (char)0xA5 instead, so an input
            // (char)92 is not a key and ValidateData drops it.
            Encoding.Add((char)0xA5, "92");
            Encoding.Add((char)93, "93");
            Encoding.Add((char)94, "94");
            Encoding.Add((char)95, "95");
            Encoding.Add((char)96, "96");
            Encoding.Add((char)97, "97");
            Encoding.Add((char)98, "98");
            Encoding.Add((char)99, "99");
            Encoding.Add((char)100, "100");
            Encoding.Add((char)101, "101");
            Encoding.Add((char)102, "102");
            Encoding.Add((char)103, "103");
            Encoding.Add((char)104, "104");
            Encoding.Add((char)105, "105");
            Encoding.Add((char)106, "106");
            Encoding.Add((char)107, "107");
            Encoding.Add((char)108, "108");
            Encoding.Add((char)109, "109");
            Encoding.Add((char)110, "110");
            Encoding.Add((char)111, "111");
            Encoding.Add((char)112, "112");
            Encoding.Add((char)113, "113");
            Encoding.Add((char)114, "114");
            Encoding.Add((char)115, "115");
            Encoding.Add((char)116, "116");
            Encoding.Add((char)117, "117");
            Encoding.Add((char)118, "118");
            Encoding.Add((char)119, "119");
            Encoding.Add((char)120, "120");
            Encoding.Add((char)121, "121");
            Encoding.Add((char)122, "122");
            Encoding.Add((char)123, "123");
            Encoding.Add((char)124, "124");
            Encoding.Add((char)125, "125");
            // The same holds for "126": it is reached from (char)0xAF, and (char)126 itself is not
            // a key. No entry produces any value from 127 to 160.
            Encoding.Add((char)0xAF, "126");
            // From here each key 0xFF61 + n maps to 161 + n. For example, 0xFF70 is 0xFF61 + 15
            // and maps to "176". The largest value, 223, still fits in the 8 digits EncodeData
            // pads to.
            Encoding.Add((char)0xFF61, "161");
            Encoding.Add((char)0xFF62, "162");
            Encoding.Add((char)0xFF63, "163");
            Encoding.Add((char)0xFF64, "164");
            Encoding.Add((char)0xFF65, "165");
            Encoding.Add((char)0xFF66, "166");
            Encoding.Add((char)0xFF67, "167");
            Encoding.Add((char)0xFF68, "168");
            Encoding.Add((char)0xFF69, "169");
            Encoding.Add((char)0xFF6A, "170");
            Encoding.Add((char)0xFF6B, "171");
            Encoding.Add((char)0xFF6C, "172");
            Encoding.Add((char)0xFF6D, "173");
            Encoding.Add((char)0xFF6E, "174");
            Encoding.Add((char)0xFF6F, "175");
            Encoding.Add((char)0xFF70, "176");
            Encoding.Add((char)0xFF71, "177");
            Encoding.Add((char)0xFF72, "178");
            Encoding.Add((char)0xFF73, "179");
            Encoding.Add((char)0xFF74, "180");
            Encoding.Add((char)0xFF75, "181");
            Encoding.Add((char)0xFF76, "182");
            Encoding.Add((char)0xFF77, "183");
            Encoding.Add((char)0xFF78, "184");
            Encoding.Add((char)0xFF79, "185");
            Encoding.Add((char)0xFF7A, "186");
            Encoding.Add((char)0xFF7B, "187");
            Encoding.Add((char)0xFF7C, "188");
            Encoding.Add((char)0xFF7D, "189");
            Encoding.Add((char)0xFF7E, "190");
            Encoding.Add((char)0xFF7F, "191");
            Encoding.Add((char)0xFF80, "192");
            Encoding.Add((char)0xFF81, "193");
            Encoding.Add((char)0xFF82, "194");
            Encoding.Add((char)0xFF83, "195");
            Encoding.Add((char)0xFF84, "196");
            Encoding.Add((char)0xFF85, "197");
            Encoding.Add((char)0xFF86, "198");
            Encoding.Add((char)0xFF87, "199");
            Encoding.Add((char)0xFF88, "200");
            Encoding.Add((char)0xFF89, "201");
            Encoding.Add((char)0xFF8A, "202");
            Encoding.Add((char)0xFF8B, "203");
            Encoding.Add((char)0xFF8C, "204");
            Encoding.Add((char)0xFF8D, "205");
            Encoding.Add((char)0xFF8E, "206");
            Encoding.Add((char)0xFF8F, "207");
            Encoding.Add((char)0xFF90, "208");
            Encoding.Add((char)0xFF91, "209");
            Encoding.Add((char)0xFF92, "210");
            Encoding.Add((char)0xFF93, "211");
            Encoding.Add((char)0xFF94, "212");
            Encoding.Add((char)0xFF95, "213");
            Encoding.Add((char)0xFF96, "214");
            Encoding.Add((char)0xFF97, "215");
            Encoding.Add((char)0xFF98, "216");
            Encoding.Add((char)0xFF99, "217");
            Encoding.Add((char)0xFF9A, "218");
            Encoding.Add((char)0xFF9B, "219");
            Encoding.Add((char)0xFF9C, "220");
            Encoding.Add((char)0xFF9D, "221");
            Encoding.Add((char)0xFF9E, "222");
            Encoding.Add((char)0xFF9F, "223");
        }
        #endregion Constructors

        #region Methods
        /// <summary>
        /// Validates input data for ByteMode
        /// </summary>
        /// <param name="valueToValidate">Input data</param>
        /// <returns>Returns a string containing the valid part of the input data. it returns an empty string if whole input data is invalid</returns>
        public string ValidateData(string valueToValidate)
        {
            // Keeps characters in their input order and case, skipping any that are not keys of
            // Encoding. Lower-case letters are keys, so they pass unchanged. An empty input, or
            // one with no keys, returns an empty string, and a null argument makes the foreach
            // throw NullReferenceException.
            StringBuilder str = new StringBuilder();
            foreach (char c in valueToValidate)
            {
                //if allowed charset contains this character then it is valid
                if (Encoding.ContainsKey(c))
                { str.Append(c); }
            }
            return str.ToString();
        }

        /// <summary>
        /// Encodes input data for ByteMode
        /// </summary>
        /// <param name="dataToEncode">Input data</param>
        /// <returns>A Dictionary containing encoded chunks of input data</returns>
        /// <remarks>Encoding is being done according to the structure suggested by http://en.wikipedia.org/wiki/File:QR_Code_ByteMap.png</remarks>
        public Dictionary<int, string> EncodeData(string dataToEncode)
        {
            // Result keys are the 0-based positions in dataToEncode, with one 8-digit entry per
            // character, so an empty input gives an empty dictionary.
            Dictionary<int, string> binaryResult = new Dictionary<int, string>();

            for (int i = 0; i < dataToEncode.Length; i++)
            {
                // The map stores decimal strings, so the value is parsed back to an int before the
                // base-2 conversion. A character missing from Encoding throws KeyNotFoundException
                // here.
                int dec = int.Parse(Encoding[dataToEncode[i]]);
                // Convert.ToString(dec, 2) drops leading zeros, so PadLeft restores a fixed width
                // of 8. For example, 'A' is 65, binary "1000001", padded to "01000001", and
                // (char)0xFF61 gives 161, which becomes "10100001".
                binaryResult.Add(i, Convert.ToString(dec, 2).PadLeft(8, '0'));
            }
            return binaryResult;
        } 
        #endregion Methods
    }
}
