/*
 * Turns text into per-character eight-digit binary strings through lookup tables, and supplies a
 * key type that pairs a code version with an error-correction level. Each ECIBase subclass fills
 * two parallel lists in its constructor by calling BarcodeResources.GetEncodedValues with a pair
 * of resource names: one list of Unicode code points and one of encoded values, where index i of
 * one belongs with index i of the other. EncodeData turns each input character into a four-digit
 * uppercase hex key, finds it in UnicodeValues and converts the EncodedValues entry at the same
 * index to binary. ValidateData uses the same key to drop characters the table lacks. The
 * subclasses have identical method bodies and differ only in the resources they load, while
 * DataCapacityIndexer stands apart and only provides value equality and hashing.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Text;
using System.Data.SqlClient;
using System.Globalization;

namespace QRClassLibrary
{
    /// <summary>
    /// Two instances are equal when both Version and ErrorCorrection match, so the type can act as
    /// a composite key in hash-based collections. Both properties stay writable, and changing
    /// either one after an instance is stored as a key changes its hash, so that entry can no
    /// longer be found by lookup.
    /// </summary>
    internal class DataCapacityIndexer
    {
        private int versionL;
        private QRClassLibrary.Modes.ErrorCorrectionLevel errorCorrectionL;

        /// <summary>
        /// Assigns through the properties, which do no range checks, so any version number,
        /// including zero or a negative one, is stored as given.
        /// </summary>
        public DataCapacityIndexer(int codeVersion, QRClassLibrary.Modes.ErrorCorrectionLevel errorCorrectionLevel)
        {
            this.Version = codeVersion;
            this.ErrorCorrection = errorCorrectionLevel;
        }

        public int Version
        {
            get
            {
                return this.versionL;
            }
            set
            {
                this.versionL = value;
            }
        }

        public QRClassLibrary.Modes.ErrorCorrectionLevel ErrorCorrection
        {
            get
            {
                return this.errorCorrectionL;
            }
            set
            {
                this.errorCorrectionL = value;
            }
        }

        /// <summary>
        /// A null argument, or an object that is not a DataCapacityIndexer, becomes null through
        /// the as cast, and the typed overload then returns false.
        /// </summary>
        public override bool Equals(object obj)
        {
            return this.Equals(obj as DataCapacityIndexer);
        }

        /// <summary>
        /// Only the two values are compared, not the references, so two separately built instances
        /// holding the same version and level are equal.
        /// </summary>
        public bool Equals(DataCapacityIndexer obj)
        {
            return obj != null && obj.Version == this.Version && obj.ErrorCorrection == this.ErrorCorrection;
        }

        /// <summary>
        /// The hash is the product of the version and the level's numeric value; for example,
        /// version 3 with a level whose value is 2 gives 6. Equal instances always get equal
        /// hashes, but distinct pairs can share one: version 2 with level value 3 and version 3
        /// with level value 2 both give 6. A level with value 0 would give 0 for every version.
        /// Equals still tells such pairs apart.
        /// </summary>
        public override int GetHashCode()
        {
            return this.Version * System.Convert.ToInt32(this.ErrorCorrection);
        }
    }

    /// <summary>
    /// Holds the two lookup lists used by every table class. Nothing here ties their lengths
    /// together, so EncodeData in the subclasses depends on the loaded lists lining up index by
    /// index.
    /// </summary>
    public abstract class ECIBase
    {
        private System.Collections.Generic.List<string> unicodeValues;
        private System.Collections.Generic.List<string> encodedValues;

        /// <summary>
        /// The subclasses search this list for four-digit uppercase hex keys such as "0041", so
        /// entries written in any other form never match. The setter stores the given list
        /// reference, so later changes made through that reference are seen here too.
        /// </summary>
        public System.Collections.Generic.List<string> UnicodeValues
        {
            get
            {
                return this.unicodeValues;
            }
            set
            {
                this.unicodeValues = value;
            }
        }

        /// <summary>
        /// Read only at an index found in UnicodeValues and parsed as hexadecimal, so it needs at
        /// least as many entries as UnicodeValues, and every entry that gets used must be valid
        /// hex.
        /// </summary>
        public System.Collections.Generic.List<string> EncodedValues
        {
            get
            {
                return this.encodedValues;
            }
            set
            {
                this.encodedValues = value;
            }
        }
    }

    /// <summary>
    /// Lookup table loaded from the DOSLatinUSEnc.txt and DOSLatinUSUni.txt resources. Each
    /// construction calls the loader again for both lists.
    /// </summary>
    internal class CP437_DOSLatinUS : QRClassLibrary.ECIBase
    {
        private const string EncPath = "DOSLatinUSEnc.txt";
        private const string UniPath = "DOSLatinUSUni.txt";
        private const int ValidEncStep = 2;
        private const int ValidUniStep = 4;

        /// <summary>
        /// The Unicode resource is loaded with step 4, which equals the width of the hex keys the
        /// methods below build; the encoded resource is loaded with step 2.
        /// </summary>
        public CP437_DOSLatinUS()
        {
            base.EncodedValues = global::QRCodePortable.ISO.BarcodeResources.GetEncodedValues("DOSLatinUSEnc.txt", 2);
            base.UnicodeValues = global::QRCodePortable.ISO.BarcodeResources.GetEncodedValues("DOSLatinUSUni.txt", 4);
        }

        /// <summary>
        /// Returns a map from each input position to an eight-digit binary string. Lookup works on
        /// UTF-16 code units, so each half of a surrogate pair is looked up on its own. A position
        /// whose character is missing from UnicodeValues gets no entry, which leaves a gap in the
        /// keys. An empty string gives an empty map, and a null string throws.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, string> EncodeData(string dataToEncode)
        {
            System.Collections.Generic.Dictionary<int, string> dictionary = new System.Collections.Generic.Dictionary<int, string>();
            for (int i = 0; i < dataToEncode.Length; i++)
            {
                // The char widens to int, so Convert.ToString takes the base-16 overload: 'A' is
                // 65, which becomes "41" and then "0041" after padding. IndexOf returns the first
                // match, so if a key appears twice, only its first position is ever used.
                int unicodeIndex = base.UnicodeValues.IndexOf(System.Convert.ToString(dataToEncode[i], 16).ToUpper().PadLeft(4, '0'));
                if (unicodeIndex != -1)
                {
                    // Hex text such as "41" parses to 65. A non-hex entry throws FormatException,
                    // and an index past the end of EncodedValues throws
                    // ArgumentOutOfRangeException.
                    int encodedValue = int.Parse(base.EncodedValues[unicodeIndex], System.Globalization.NumberStyles.HexNumber);
                    // 65 becomes "1000001" and is padded to "01000001". PadLeft never truncates,
                    // so a value above 255 would produce more than eight digits. Each key i is a
                    // distinct position, so Add never meets a duplicate key even when a character
                    // repeats.
                    dictionary.Add(i, System.Convert.ToString(encodedValue, 2).PadLeft(8, '0'));
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Returns the input with every character that is absent from UnicodeValues removed, and
        /// keeps the order of the rest. It builds the same key as EncodeData, so passing its result
        /// to EncodeData yields keys 0 through Length-1 with no gaps.
        /// </summary>
        public string ValidateData(string valueToValidate)
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            for (int i = 0; i < valueToValidate.Length; i++)
            {
                // Widening the char to int makes Convert.ToString format it in base 16 rather than
                // as text.
                int value = valueToValidate[i];
                // Contains scans the whole list for each character, so the cost grows with input
                // length times table size.
                if (base.UnicodeValues.Contains(System.Convert.ToString(value, 16).ToUpper().PadLeft(4, '0')))
                {
                    stringBuilder.Append(valueToValidate[i]);
                }
            }
            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Same lookup as CP437_DOSLatinUS, but filled from the ISO646USEnc.txt and ISO646USUni.txt
    /// resources.
    /// </summary>
    internal class ISO646US : QRClassLibrary.ECIBase
    {
        private const string EncPath = "ISO646USEnc.txt";
        private const string UniPath = "ISO646USUni.txt";
        private const int ValidEncStep = 2;
        private const int ValidUniStep = 4;

        /// <summary>
        /// The constructor is internal, so only code inside this assembly can create the table.
        /// </summary>
        internal ISO646US()
        {
            base.EncodedValues = global::QRCodePortable.ISO.BarcodeResources.GetEncodedValues("ISO646USEnc.txt", 2);
            base.UnicodeValues = global::QRCodePortable.ISO.BarcodeResources.GetEncodedValues("ISO646USUni.txt", 4);
        }

        /// <summary>
        /// Keys in the result are positions in dataToEncode, not positions among the characters
        /// that were found. For example, if only the second of three characters is missing, the
        /// keys are 0 and 2.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, string> EncodeData(string dataToEncode)
        {
            System.Collections.Generic.Dictionary<int, string> dictionary = new System.Collections.Generic.Dictionary<int, string>();
            for (int i = 0; i < dataToEncode.Length; i++)
            {
                int unicodeIndex = base.UnicodeValues.IndexOf(System.Convert.ToString(dataToEncode[i], 16).ToUpper().PadLeft(4, '0'));
                if (unicodeIndex != -1)
                {
                    int encodedValue = int.Parse(base.EncodedValues[unicodeIndex], System.Globalization.NumberStyles.HexNumber);
                    dictionary.Add(i, System.Convert.ToString(encodedValue, 2).PadLeft(8, '0'));
                }
            }
            return dictionary;
        }

        /// <summary>
        /// An empty input returns an empty string, and a null input throws on the Length read.
        /// </summary>
        public string ValidateData(string valueToValidate)
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            for (int i = 0; i < valueToValidate.Length; i++)
            {
                int value = valueToValidate[i];
                if (base.UnicodeValues.Contains(System.Convert.ToString(value, 16).ToUpper().PadLeft(4, '0')))
                {
                    stringBuilder.Append(valueToValidate[i]);
                }
            }
            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Table filled from the ISO8859_1Enc.txt and ISO8859_1Uni.txt resources, with the same lookup
    /// rules as CP437_DOSLatinUS.
    /// </summary>
    internal class ISO8859_1 : QRClassLibrary.ECIBase
    {
        private const string EncPath = "ISO8859_1Enc.txt";
        private const string UniPath = "ISO8859_1Uni.txt";
        private const int ValidEncStep = 2;
        private const int ValidUniStep = 4;

        public ISO8859_1()
        {
            base.EncodedValues = global::QRCodePortable.ISO.BarcodeResources.GetEncodedValues("ISO8859_1Enc.txt", 2);
            base.UnicodeValues = global::QRCodePortable.ISO.BarcodeResources.GetEncodedValues("ISO8859_1Uni.txt", 4);
        }

        /// <summary>
        /// Characters are matched by exact code unit, so upper- and lowercase forms are separate
        /// keys and each must appear in the Unicode list on its own.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, string> EncodeData(string dataToEncode)
        {
            System.Collections.Generic.Dictionary<int, string> dictionary = new System.Collections.Generic.Dictionary<int, string>();
            for (int i = 0; i < dataToEncode.Length; i++)
            {
                int unicodeIndex = base.UnicodeValues.IndexOf(System.Convert.ToString(dataToEncode[i], 16).ToUpper().PadLeft(4, '0'));
                if (unicodeIndex != -1)
                {
                    int encodedValue = int.Parse(base.EncodedValues[unicodeIndex], System.Globalization.NumberStyles.HexNumber);
                    // The eight-digit string is built from the EncodedValues entry, not from the
                    // input character, so the output depends only on what this table pairs with
                    // the code point.
                    dictionary.Add(i, System.Convert.ToString(encodedValue, 2).PadLeft(8, '0'));
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Every kept character is appended unchanged; only characters missing from the table are
        /// dropped.
        /// </summary>
        public string ValidateData(string valueToValidate)
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            for (int i = 0; i < valueToValidate.Length; i++)
            {
                int value = valueToValidate[i];
                if (base.UnicodeValues.Contains(System.Convert.ToString(value, 16).ToUpper().PadLeft(4, '0')))
                {
                    stringBuilder.Append(valueToValidate[i]);
                }
            }
            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Table filled from the ISO8859_11ThaiEnc.txt and ISO8859_11ThaiUni.txt resources; lookup
    /// rules match CP437_DOSLatinUS.
    /// </summary>
    internal class ISO8859_11Thai : QRClassLibrary.ECIBase
    {
        private const string EncPath = "ISO8859_11ThaiEnc.txt";
        private const string UniPath = "ISO8859_11ThaiUni.txt";
        private const int ValidEncStep = 2;
        private const int ValidUniStep = 4;

        public ISO8859_11Thai()
        {
            base.EncodedValues = global::QRCodePortable.ISO.BarcodeResources.GetEncodedValues("ISO8859_11ThaiEnc.txt", 2);
            base.UnicodeValues = global::QRCodePortable.ISO.BarcodeResources.GetEncodedValues("ISO8859_11ThaiUni.txt", 4);
        }

        /// <summary>
        /// Returns an empty map when no character of the input is in this table, rather than
        /// throwing.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, string> EncodeData(string dataToEncode)
        {
            System.Collections.Generic.Dictionary<int, string> dictionary = new System.Collections.Generic.Dictionary<int, string>();
            for (int i = 0; i < dataToEncode.Length; i++)
            {
                int unicodeIndex = base.UnicodeValues.IndexOf(System.Convert.ToString(dataToEncode[i], 16).ToUpper().PadLeft(4, '0'));
                if (unicodeIndex != -1)
                {
                    int encodedValue = int.Parse(base.EncodedValues[unicodeIndex], System.Globalization.NumberStyles.HexNumber);
                    dictionary.Add(i, System.Convert.ToString(encodedValue, 2).PadLeft(8, '0'));
                }
            }
            return dictionary;
        }

        /// <summary>
        /// A string made only of characters missing from the table comes back empty.
        /// </summary>
        public string ValidateData(string valueToValidate)
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            for (int i = 0; i < valueToValidate.Length; i++)
            {
                int value = valueToValidate[i];
                if (base.UnicodeValues.Contains(System.Convert.ToString(value, 16).ToUpper().PadLeft(4, '0')))
                {
                    stringBuilder.Append(valueToValidate[i]);
                }
            }
            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Table filled from ISO885913Enc.txt and ISO885913Uni.txt; unlike the class name, the resource
    /// names have no underscore.
    /// </summary>
    internal class ISO8859_13 : QRClassLibrary.ECIBase
    {
        private const string EncPath = "ISO885913Enc.txt";
        private const string UniPath = "ISO885913Uni.txt";
        private const int ValidEncStep = 2;
        private const int ValidUniStep = 4;

        public ISO8859_13()
        {
            base.EncodedValues = global::QRCodePortable.ISO.BarcodeResources.GetEncodedValues("ISO885913Enc.txt", 2);
            base.UnicodeValues = global::QRCodePortable.ISO.BarcodeResources.GetEncodedValues("ISO885913Uni.txt", 4);
        }

        /// <summary>
        /// Every character costs a full linear IndexOf over the Unicode list, so long inputs scale
        /// with the table size.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, string> EncodeData(string dataToEncode)
        {
            System.Collections.Generic.Dictionary<int, string> dictionary = new System.Collections.Generic.Dictionary<int, string>();
            for (int i = 0; i < dataToEncode.Length; i++)
            {
                int unicodeIndex = base.UnicodeValues.IndexOf(System.Convert.ToString(dataToEncode[i], 16).ToUpper().PadLeft(4, '0'));
                if (unicodeIndex != -1)
                {
                    int encodedValue = int.Parse(base.EncodedValues[unicodeIndex], System.Globalization.NumberStyles.HexNumber);
                    dictionary.Add(i, System.Convert.ToString(encodedValue, 2).PadLeft(8, '0'));
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Keeps the same characters that EncodeData would give an entry, given an encoded list at
        /// least as long as the Unicode list.
        /// </summary>
        public string ValidateData(string valueToValidate)
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            for (int i = 0; i < valueToValidate.Length; i++)
            {
                int value = valueToValidate[i];
                if (base.UnicodeValues.Contains(System.Convert.ToString(value, 16).ToUpper().PadLeft(4, '0')))
                {
                    stringBuilder.Append(valueToValidate[i]);
                }
            }
            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Table filled from ISO885915Enc.txt and ISO885915Uni.txt, with the same per-character lookup
    /// as CP437_DOSLatinUS.
    /// </summary>
    internal class ISO8859_15 : QRClassLibrary.ECIBase
    {
        private const string EncPath = "ISO885915Enc.txt";
        private const string UniPath = "ISO885915Uni.txt";
        private const int ValidEncStep = 2;
        private const int ValidUniStep = 4;

        public ISO8859_15()
        {
            base.EncodedValues = global::QRCodePortable.ISO.BarcodeResources.GetEncodedValues("ISO885915Enc.txt", 2);
            base.UnicodeValues = global::QRCodePortable.ISO.BarcodeResources.GetEncodedValues("ISO885915Uni.txt", 4);
        }

        /// <summary>
        /// A repeated character gets one entry per occurrence, each under its own position.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, string> EncodeData(string dataToEncode)
        {
            System.Collections.Generic.Dictionary<int, string> dictionary = new System.Collections.Generic.Dictionary<int, string>();
            for (int i = 0; i < dataToEncode.Length; i++)
            {
                int unicodeIndex = base.UnicodeValues.IndexOf(System.Convert.ToString(dataToEncode[i], 16).ToUpper().PadLeft(4, '0'));
                if (unicodeIndex != -1)
                {
                    int encodedValue = int.Parse(base.EncodedValues[unicodeIndex], System.Globalization.NumberStyles.HexNumber);
                    dictionary.Add(i, System.Convert.ToString(encodedValue, 2).PadLeft(8, '0'));
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Surrogate halves are checked one at a time, so a pair is kept only if both halves are in
        /// the list.
        /// </summary>
        public string ValidateData(string valueToValidate)
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            for (int i = 0; i < valueToValidate.Length; i++)
            {
                int value = valueToValidate[i];
                if (base.UnicodeValues.Contains(System.Convert.ToString(value, 16).ToUpper().PadLeft(4, '0')))
                {
                    stringBuilder.Append(valueToValidate[i]);
                }
            }
            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Table filled from ISO88591EngEnc.txt and ISO88591EngUni.txt, with the same lookup rules as
    /// the other ECIBase subclasses here.
    /// </summary>
    internal class ISO8859_1Eng : QRClassLibrary.ECIBase
    {
        private const string EncPath = "ISO88591EngEnc.txt";
        private const string UniPath = "ISO88591EngUni.txt";
        private const int ValidEncStep = 2;
        private const int ValidUniStep = 4;

        public ISO8859_1Eng()
        {
            base.EncodedValues = global::QRCodePortable.ISO.BarcodeResources.GetEncodedValues("ISO88591EngEnc.txt", 2);
            base.UnicodeValues = global::QRCodePortable.ISO.BarcodeResources.GetEncodedValues("ISO88591EngUni.txt", 4);
        }

        /// <summary>
        /// If the Unicode list holds a key more than once, IndexOf picks the first, and so the
        /// first paired encoded entry is used.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, string> EncodeData(string dataToEncode)
        {
            System.Collections.Generic.Dictionary<int, string> dictionary = new System.Collections.Generic.Dictionary<int, string>();
            for (int i = 0; i < dataToEncode.Length; i++)
            {
                int unicodeIndex = base.UnicodeValues.IndexOf(System.Convert.ToString(dataToEncode[i], 16).ToUpper().PadLeft(4, '0'));
                if (unicodeIndex != -1)
                {
                    int encodedValue = int.Parse(base.EncodedValues[unicodeIndex], System.Globalization.NumberStyles.HexNumber);
                    dictionary.Add(i, System.Convert.ToString(encodedValue, 2).PadLeft(8, '0'));
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Builds the result in a StringBuilder, so input length adds no repeated string copying.
        /// </summary>
        public string ValidateData(string valueToValidate)
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            for (int i = 0; i < valueToValidate.Length; i++)
            {
                int value = valueToValidate[i];
                if (base.UnicodeValues.Contains(System.Convert.ToString(value, 16).ToUpper().PadLeft(4, '0')))
                {
                    stringBuilder.Append(valueToValidate[i]);
                }
            }
            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Table filled from ISO88592Enc.txt and ISO88592Uni.txt; the resource names do not contain the
    /// ECEuropean part of the class name.
    /// </summary>
    internal class ISO8859_2ECEuropean : QRClassLibrary.ECIBase
    {
        private const string EncPath = "ISO88592Enc.txt";
        private const string UniPath = "ISO88592Uni.txt";
        private const int ValidEncStep = 2;
        private const int ValidUniStep = 4;

        public ISO8859_2ECEuropean()
        {
            base.EncodedValues = global::QRCodePortable.ISO.BarcodeResources.GetEncodedValues("ISO88592Enc.txt", 2);
            base.UnicodeValues = global::QRCodePortable.ISO.BarcodeResources.GetEncodedValues("ISO88592Uni.txt", 4);
        }

        /// <summary>
        /// The input is not filtered first, so callers that need gap-free keys run ValidateData
        /// before this method.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, string> EncodeData(string dataToEncode)
        {
            System.Collections.Generic.Dictionary<int, string> dictionary = new System.Collections.Generic.Dictionary<int, string>();
            for (int i = 0; i < dataToEncode.Length; i++)
            {
                int unicodeIndex = base.UnicodeValues.IndexOf(System.Convert.ToString(dataToEncode[i], 16).ToUpper().PadLeft(4, '0'));
                if (unicodeIndex != -1)
                {
                    int encodedValue = int.Parse(base.EncodedValues[unicodeIndex], System.Globalization.NumberStyles.HexNumber);
                    dictionary.Add(i, System.Convert.ToString(encodedValue, 2).PadLeft(8, '0'));
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Rejected characters are dropped silently; the caller learns of them only by comparing
        /// lengths.
        /// </summary>
        public string ValidateData(string valueToValidate)
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            for (int i = 0; i < valueToValidate.Length; i++)
            {
                int value = valueToValidate[i];
                if (base.UnicodeValues.Contains(System.Convert.ToString(value, 16).ToUpper().PadLeft(4, '0')))
                {
                    stringBuilder.Append(valueToValidate[i]);
                }
            }
            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Table filled from ISO8859_3Enc.txt and ISO8859_3Uni.txt, using the same lookup as
    /// CP437_DOSLatinUS.
    /// </summary>
    internal class ISO8859_3Latin : QRClassLibrary.ECIBase
    {
        private const string EncPath = "ISO8859_3Enc.txt";
        private const string UniPath = "ISO8859_3Uni.txt";
        private const int ValidEncStep = 2;
        private const int ValidUniStep = 4;

        public ISO8859_3Latin()
        {
            base.EncodedValues = global::QRCodePortable.ISO.BarcodeResources.GetEncodedValues("ISO8859_3Enc.txt", 2);
            base.UnicodeValues = global::QRCodePortable.ISO.BarcodeResources.GetEncodedValues("ISO8859_3Uni.txt", 4);
        }

        /// <summary>
        /// Hex keys are uppercased before lookup, so a Unicode list holding lowercase hex such as
        /// "00e9" would never match.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, string> EncodeData(string dataToEncode)
        {
            System.Collections.Generic.Dictionary<int, string> dictionary = new System.Collections.Generic.Dictionary<int, string>();
            for (int i = 0; i < dataToEncode.Length; i++)
            {
                int unicodeIndex = base.UnicodeValues.IndexOf(System.Convert.ToString(dataToEncode[i], 16).ToUpper().PadLeft(4, '0'));
                if (unicodeIndex != -1)
                {
                    int encodedValue = int.Parse(base.EncodedValues[unicodeIndex], System.Globalization.NumberStyles.HexNumber);
                    dictionary.Add(i, System.Convert.ToString(encodedValue, 2).PadLeft(8, '0'));
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Uses Contains with the same padded uppercase key, so a character passes only if its
        /// exact four-digit form is listed.
        /// </summary>
        public string ValidateData(string valueToValidate)
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            for (int i = 0; i < valueToValidate.Length; i++)
            {
                int value = valueToValidate[i];
                if (base.UnicodeValues.Contains(System.Convert.ToString(value, 16).ToUpper().PadLeft(4, '0')))
                {
                    stringBuilder.Append(valueToValidate[i]);
                }
            }
            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Table filled from ISO8859_4Enc.txt and ISO8859_4Uni.txt, with the same lookup rules as the
    /// other tables here.
    /// </summary>
    internal class ISO8859_4Baltic : QRClassLibrary.ECIBase
    {
        private const string EncPath = "ISO8859_4Enc.txt";
        private const string UniPath = "ISO8859_4Uni.txt";
        private const int ValidEncStep = 2;
        private const int ValidUniStep = 4;

        public ISO8859_4Baltic()
        {
            base.EncodedValues = global::QRCodePortable.ISO.BarcodeResources.GetEncodedValues("ISO8859_4Enc.txt", 2);
            base.UnicodeValues = global::QRCodePortable.ISO.BarcodeResources.GetEncodedValues("ISO8859_4Uni.txt", 4);
        }

        /// <summary>
        /// A malformed hex entry in the encoded list throws only when a character maps to it, so
        /// bad data can go unnoticed for inputs that never reach it.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, string> EncodeData(string dataToEncode)
        {
            System.Collections.Generic.Dictionary<int, string> dictionary = new System.Collections.Generic.Dictionary<int, string>();
            for (int i = 0; i < dataToEncode.Length; i++)
            {
                int unicodeIndex = base.UnicodeValues.IndexOf(System.Convert.ToString(dataToEncode[i], 16).ToUpper().PadLeft(4, '0'));
                if (unicodeIndex != -1)
                {
                    int encodedValue = int.Parse(base.EncodedValues[unicodeIndex], System.Globalization.NumberStyles.HexNumber);
                    dictionary.Add(i, System.Convert.ToString(encodedValue, 2).PadLeft(8, '0'));
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Returns a new string each call and never changes the instance's lists.
        /// </summary>
        public string ValidateData(string valueToValidate)
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            for (int i = 0; i < valueToValidate.Length; i++)
            {
                int value = valueToValidate[i];
                if (base.UnicodeValues.Contains(System.Convert.ToString(value, 16).ToUpper().PadLeft(4, '0')))
                {
                    stringBuilder.Append(valueToValidate[i]);
                }
            }
            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Table filled from ISO8859_5Enc.txt and ISO8859_5Uni.txt, sharing the lookup rules of
    /// CP437_DOSLatinUS.
    /// </summary>
    internal class ISO8859_5Cyrillic : QRClassLibrary.ECIBase
    {
        private const string EncPath = "ISO8859_5Enc.txt";
        private const string UniPath = "ISO8859_5Uni.txt";
        private const int ValidEncStep = 2;
        private const int ValidUniStep = 4;

        public ISO8859_5Cyrillic()
        {
            base.EncodedValues = global::QRCodePortable.ISO.BarcodeResources.GetEncodedValues("ISO8859_5Enc.txt", 2);
            base.UnicodeValues = global::QRCodePortable.ISO.BarcodeResources.GetEncodedValues("ISO8859_5Uni.txt", 4);
        }

        /// <summary>
        /// Only the four-digit key form is searched, so code points below 0x1000 depend on the zero
        /// padding: 'A' must appear as "0041", not "41".
        /// </summary>
        public System.Collections.Generic.Dictionary<int, string> EncodeData(string dataToEncode)
        {
            System.Collections.Generic.Dictionary<int, string> dictionary = new System.Collections.Generic.Dictionary<int, string>();
            for (int i = 0; i < dataToEncode.Length; i++)
            {
                int unicodeIndex = base.UnicodeValues.IndexOf(System.Convert.ToString(dataToEncode[i], 16).ToUpper().PadLeft(4, '0'));
                if (unicodeIndex != -1)
                {
                    int encodedValue = int.Parse(base.EncodedValues[unicodeIndex], System.Globalization.NumberStyles.HexNumber);
                    dictionary.Add(i, System.Convert.ToString(encodedValue, 2).PadLeft(8, '0'));
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Order of kept characters follows the input exactly; nothing is sorted or deduplicated.
        /// </summary>
        public string ValidateData(string valueToValidate)
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            for (int i = 0; i < valueToValidate.Length; i++)
            {
                int value = valueToValidate[i];
                if (base.UnicodeValues.Contains(System.Convert.ToString(value, 16).ToUpper().PadLeft(4, '0')))
                {
                    stringBuilder.Append(valueToValidate[i]);
                }
            }
            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Table filled from ISO8859_6Enc.txt and ISO8859_6Uni.txt, with the same lookup as the other
    /// ECIBase subclasses.
    /// </summary>
    internal class ISO8859_6Arabic : QRClassLibrary.ECIBase
    {
        private const string EncPath = "ISO8859_6Enc.txt";
        private const string UniPath = "ISO8859_6Uni.txt";
        private const int ValidEncStep = 2;
        private const int ValidUniStep = 4;

        public ISO8859_6Arabic()
        {
            base.EncodedValues = global::QRCodePortable.ISO.BarcodeResources.GetEncodedValues("ISO8859_6Enc.txt", 2);
            base.UnicodeValues = global::QRCodePortable.ISO.BarcodeResources.GetEncodedValues("ISO8859_6Uni.txt", 4);
        }

        /// <summary>
        /// The map is built fresh for every call, so results from separate calls share no state.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, string> EncodeData(string dataToEncode)
        {
            System.Collections.Generic.Dictionary<int, string> dictionary = new System.Collections.Generic.Dictionary<int, string>();
            for (int i = 0; i < dataToEncode.Length; i++)
            {
                int unicodeIndex = base.UnicodeValues.IndexOf(System.Convert.ToString(dataToEncode[i], 16).ToUpper().PadLeft(4, '0'));
                if (unicodeIndex != -1)
                {
                    int encodedValue = int.Parse(base.EncodedValues[unicodeIndex], System.Globalization.NumberStyles.HexNumber);
                    dictionary.Add(i, System.Convert.ToString(encodedValue, 2).PadLeft(8, '0'));
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Null input throws on the Length read; an empty string returns an empty string.
        /// </summary>
        public string ValidateData(string valueToValidate)
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            for (int i = 0; i < valueToValidate.Length; i++)
            {
                int value = valueToValidate[i];
                if (base.UnicodeValues.Contains(System.Convert.ToString(value, 16).ToUpper().PadLeft(4, '0')))
                {
                    stringBuilder.Append(valueToValidate[i]);
                }
            }
            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Table filled from ISO8859_7Enc.txt and ISO8859_7Uni.txt, sharing the lookup rules of
    /// CP437_DOSLatinUS.
    /// </summary>
    internal class ISO8859_7Greek : QRClassLibrary.ECIBase
    {
        private const string EncPath = "ISO8859_7Enc.txt";
        private const string UniPath = "ISO8859_7Uni.txt";
        private const int ValidEncStep = 2;
        private const int ValidUniStep = 4;

        public ISO8859_7Greek()
        {
            base.EncodedValues = global::QRCodePortable.ISO.BarcodeResources.GetEncodedValues("ISO8859_7Enc.txt", 2);
            base.UnicodeValues = global::QRCodePortable.ISO.BarcodeResources.GetEncodedValues("ISO8859_7Uni.txt", 4);
        }

        /// <summary>
        /// An encoded entry of "FF" parses to 255 and gives "11111111", the largest value that
        /// still fits eight digits.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, string> EncodeData(string dataToEncode)
        {
            System.Collections.Generic.Dictionary<int, string> dictionary = new System.Collections.Generic.Dictionary<int, string>();
            for (int i = 0; i < dataToEncode.Length; i++)
            {
                int unicodeIndex = base.UnicodeValues.IndexOf(System.Convert.ToString(dataToEncode[i], 16).ToUpper().PadLeft(4, '0'));
                if (unicodeIndex != -1)
                {
                    int encodedValue = int.Parse(base.EncodedValues[unicodeIndex], System.Globalization.NumberStyles.HexNumber);
                    dictionary.Add(i, System.Convert.ToString(encodedValue, 2).PadLeft(8, '0'));
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Each character costs a linear Contains over the Unicode list.
        /// </summary>
        public string ValidateData(string valueToValidate)
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            for (int i = 0; i < valueToValidate.Length; i++)
            {
                int value = valueToValidate[i];
                if (base.UnicodeValues.Contains(System.Convert.ToString(value, 16).ToUpper().PadLeft(4, '0')))
                {
                    stringBuilder.Append(valueToValidate[i]);
                }
            }
            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Table filled from ISO8859_8Enc.txt and ISO8859_8Uni.txt, with the same lookup as the other
    /// tables here.
    /// </summary>
    internal class ISO8859_8Hebrew : QRClassLibrary.ECIBase
    {
        private const string EncPath = "ISO8859_8Enc.txt";
        private const string UniPath = "ISO8859_8Uni.txt";
        private const int ValidEncStep = 2;
        private const int ValidUniStep = 4;

        public ISO8859_8Hebrew()
        {
            base.EncodedValues = global::QRCodePortable.ISO.BarcodeResources.GetEncodedValues("ISO8859_8Enc.txt", 2);
            base.UnicodeValues = global::QRCodePortable.ISO.BarcodeResources.GetEncodedValues("ISO8859_8Uni.txt", 4);
        }

        /// <summary>
        /// An encoded entry of "0" parses to 0 and is padded to "00000000".
        /// </summary>
        public System.Collections.Generic.Dictionary<int, string> EncodeData(string dataToEncode)
        {
            System.Collections.Generic.Dictionary<int, string> dictionary = new System.Collections.Generic.Dictionary<int, string>();
            for (int i = 0; i < dataToEncode.Length; i++)
            {
                int unicodeIndex = base.UnicodeValues.IndexOf(System.Convert.ToString(dataToEncode[i], 16).ToUpper().PadLeft(4, '0'));
                if (unicodeIndex != -1)
                {
                    int encodedValue = int.Parse(base.EncodedValues[unicodeIndex], System.Globalization.NumberStyles.HexNumber);
                    dictionary.Add(i, System.Convert.ToString(encodedValue, 2).PadLeft(8, '0'));
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Passing an already validated string returns an equal string, since every character is
        /// found again.
        /// </summary>
        public string ValidateData(string valueToValidate)
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            for (int i = 0; i < valueToValidate.Length; i++)
            {
                int value = valueToValidate[i];
                if (base.UnicodeValues.Contains(System.Convert.ToString(value, 16).ToUpper().PadLeft(4, '0')))
                {
                    stringBuilder.Append(valueToValidate[i]);
                }
            }
            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Table filled from ISO8859_9Enc.txt and ISO8859_9Uni.txt, sharing the lookup rules of
    /// CP437_DOSLatinUS.
    /// </summary>
    internal class ISO8859_9Turkish : QRClassLibrary.ECIBase
    {
        private const string EncPath = "ISO8859_9Enc.txt";
        private const string UniPath = "ISO8859_9Uni.txt";
        private const int ValidEncStep = 2;
        private const int ValidUniStep = 4;

        public ISO8859_9Turkish()
        {
            base.EncodedValues = global::QRCodePortable.ISO.BarcodeResources.GetEncodedValues("ISO8859_9Enc.txt", 2);
            base.UnicodeValues = global::QRCodePortable.ISO.BarcodeResources.GetEncodedValues("ISO8859_9Uni.txt", 4);
        }

        /// <summary>
        /// Characters are handled one at a time, so the result for a position never depends on its
        /// neighbours.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, string> EncodeData(string dataToEncode)
        {
            System.Collections.Generic.Dictionary<int, string> dictionary = new System.Collections.Generic.Dictionary<int, string>();
            for (int i = 0; i < dataToEncode.Length; i++)
            {
                int unicodeIndex = base.UnicodeValues.IndexOf(System.Convert.ToString(dataToEncode[i], 16).ToUpper().PadLeft(4, '0'));
                if (unicodeIndex != -1)
                {
                    int encodedValue = int.Parse(base.EncodedValues[unicodeIndex], System.Globalization.NumberStyles.HexNumber);
                    dictionary.Add(i, System.Convert.ToString(encodedValue, 2).PadLeft(8, '0'));
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Keeps exactly the characters that have a four-digit uppercase hex key in the Unicode
        /// list.
        /// </summary>
        public string ValidateData(string valueToValidate)
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            for (int i = 0; i < valueToValidate.Length; i++)
            {
                int value = valueToValidate[i];
                if (base.UnicodeValues.Contains(System.Convert.ToString(value, 16).ToUpper().PadLeft(4, '0')))
                {
                    stringBuilder.Append(valueToValidate[i]);
                }
            }
            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Table filled from Windows1250Enc.txt and Windows1250Uni.txt, using the same lookup as
    /// CP437_DOSLatinUS.
    /// </summary>
    internal class Windows1250 : QRClassLibrary.ECIBase
    {
        private const string EncPath = "Windows1250Enc.txt";
        private const string UniPath = "Windows1250Uni.txt";
        private const int ValidEncStep = 2;
        private const int ValidUniStep = 4;

        /// <summary>
        /// Both lists are loaded in the constructor, so the methods below can use them as soon as
        /// the instance exists.
        /// </summary>
        public Windows1250()
        {
            base.EncodedValues = global::QRCodePortable.ISO.BarcodeResources.GetEncodedValues("Windows1250Enc.txt", 2);
            base.UnicodeValues = global::QRCodePortable.ISO.BarcodeResources.GetEncodedValues("Windows1250Uni.txt", 4);
        }

        /// <summary>
        /// Looks up each code unit's padded hex key and converts the paired encoded hex entry to
        /// eight binary digits, skipping characters the table lacks.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, string> EncodeData(string dataToEncode)
        {
            System.Collections.Generic.Dictionary<int, string> dictionary = new System.Collections.Generic.Dictionary<int, string>();
            for (int i = 0; i < dataToEncode.Length; i++)
            {
                int unicodeIndex = base.UnicodeValues.IndexOf(System.Convert.ToString(dataToEncode[i], 16).ToUpper().PadLeft(4, '0'));
                if (unicodeIndex != -1)
                {
                    int encodedValue = int.Parse(base.EncodedValues[unicodeIndex], System.Globalization.NumberStyles.HexNumber);
                    dictionary.Add(i, System.Convert.ToString(encodedValue, 2).PadLeft(8, '0'));
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Run before EncodeData when result keys must run from 0 to Length-1 without gaps.
        /// </summary>
        public string ValidateData(string valueToValidate)
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            for (int i = 0; i < valueToValidate.Length; i++)
            {
                int value = valueToValidate[i];
                if (base.UnicodeValues.Contains(System.Convert.ToString(value, 16).ToUpper().PadLeft(4, '0')))
                {
                    stringBuilder.Append(valueToValidate[i]);
                }
            }
            return stringBuilder.ToString();
        }
    }
}
