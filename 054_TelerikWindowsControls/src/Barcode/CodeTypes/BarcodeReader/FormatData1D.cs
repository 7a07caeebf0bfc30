using System;
using System.Collections.Generic;

namespace Telerik.Windows.Controls.Barcode.CodeTypes.BarcodeReader
{
	/// <summary>
	/// Contains methods for transformation of BarCode data transformed to a <see cref="System.String"/> representing
	/// modules and gaps positions into recognizable data value (a <see cref="System.String"/> value).
	/// </summary>
	internal abstract class FormatData1D
	{
		/// <summary>
		/// Used for converting the data of Code 128 into recognizable value (transforms it).
		/// </summary>
		/// <param name="encodedString">A <see cref="System.String"/> representing the modules and gaps
		/// which build up a Code128 bar code.</param>
		/// <returns>A <see cref="System.Collections.Generic.KeyValuePair"/> with a double value indicating what
        /// percentage quantity of available BarCode data has been found as readable as compared to the whole data and
        /// containing a transformed data value.</returns>
		internal static KeyValuePair<double, string> Code128Decode(string encodedString)
		{
			// An input of two characters or fewer returns zero percent and an empty string without
			// being examined.
			KeyValuePair<double, string> plainText = new KeyValuePair<double, string>(0.0, string.Empty);
			// To few values to do something
			if (encodedString.Length > 2)
			{
				// Each input character is worth this share of 100, so fully matched input sums to
				// 100; for 13 characters each is worth about 7.69.
				double scale = 100.0 / encodedString.Length;
				double percentOfDecoding = 0.0;
				string plainTextString = string.Empty;
				List<int> listValues = new List<int>();
				Code128 code = new Code128();
				// Terminating bar is available => 11 letters space
				if (encodedString.Substring(encodedString.Length - 2) == Symbology1D.BarChar + Symbology1D.BarChar)
				{
					// The two-character terminating bar counts as recognised and is stripped so
					// the rest is a whole number of 11-character symbols.
					percentOfDecoding += scale * 2;
					encodedString = encodedString.Substring(0, encodedString.Length - 2);
				}
				// Check the last entry and decode the remaining entries
				if (encodedString.Length % 11 == 0 && encodedString.Length >= 11)
				{
					// Symbols are consumed from the right end, so the last 11 characters are
					// tested first against table index 106.
					string substring = encodedString.Substring(encodedString.Length - 11);
					if (code.EncodingTable.Contains(substring) && code.EncodingTable.IndexOf(substring) == 106)
					{
						percentOfDecoding += scale * 11;
					}
					// The last symbol is removed even when it did not match, so a missing stop
					// symbol shifts no later symbol.
					encodedString = encodedString.Substring(0, encodedString.Length - 11);
					while (encodedString.Length > 0)
					{
						substring = encodedString.Substring(encodedString.Length - 11);
						if (code.EncodingTable.Contains(substring))
						{
							// This string is overwritten after the loop; only listValues reaches
							// the result.
							plainTextString = code.EncodingTable.IndexOf(substring).ToString() + plainTextString;
							// Values are added right to left, so the list is reversed below to
							// restore reading order.
							listValues.Add(code.EncodingTable.IndexOf(substring));
							percentOfDecoding += scale * 11;
						}
						encodedString = encodedString.Substring(0, encodedString.Length - 11);
					}
				}
				// When the length is not a multiple of 11 the list stays empty and only the
				// terminating bar share is reported.
				listValues.Reverse();
				plainTextString = Code128DecodeString(listValues);
				plainText = new KeyValuePair<double, string>(percentOfDecoding, plainTextString);
			}
			return plainText;
		}

		/// <summary>
		/// Used for converting the data of Code 25 Standard into recognizable value (transforms it).
		/// </summary>
		/// <param name="encodedString">A <see cref="System.String"/> representing the modules and gaps
		/// which build up a BarCode 25 Standard bar code.</param>
		/// <returns>A <see cref="System.Collections.Generic.KeyValuePair"/> with a double value indicating what
		/// percentage quantity of available BarCode data has been found as readable as compared to the whole data and 
        /// containing a transformed data value.</returns>
		internal static KeyValuePair<double, string> Code25StandardDecode(string encodedString)
		{
			if (encodedString.Length == 0)
			{
				return new KeyValuePair<double, string>(0.0, string.Empty);
			}
			Code25Standard code = new Code25Standard();
			// Computed after the empty check, so the division never sees a zero length.
			double scale = 100.0 / encodedString.Length;
			double percentOfDecoding = 0.0;
			string plainText = string.Empty;
			// Check start bar
			if (encodedString.Length >= 8 && encodedString.Substring(0, 8) == (Symbology1D.BarChar + Symbology1D.BarChar + Symbology1D.GapChar + Symbology1D.BarChar + Symbology1D.BarChar + Symbology1D.GapChar + Symbology1D.BarChar + Symbology1D.GapChar))
			{
				percentOfDecoding += scale * 8;
				encodedString = encodedString.Substring(8);
			}
			// Check end bar
			if (encodedString.Length >= 7 && encodedString.Substring(encodedString.Length - 7) == (Symbology1D.BarChar + Symbology1D.BarChar + Symbology1D.GapChar + Symbology1D.BarChar + Symbology1D.GapChar + Symbology1D.BarChar + Symbology1D.BarChar))
			{
				percentOfDecoding += scale * 7;
				encodedString = encodedString.Substring(0, encodedString.Length - 7);
			}
			// Any remainder shorter than 14 characters is ignored and lowers the reported
			// percentage.
			while (encodedString.Length >= 14)
			{
				string bars = encodedString.Substring(0, 14);
				encodedString = encodedString.Substring(14); // Remove decoded part
				if (code.EncodingTable.ContainsValue(bars))
				{
					string entry = string.Empty;
					foreach (KeyValuePair<char, string> element in code.EncodingTable)
					{
						if (element.Value == bars)
						{
							entry = element.Key.ToString();
							break;
						}
					}
					percentOfDecoding += scale * 14;
					// The final symbol is dropped from the text only when it equals the checksum
					// of everything decoded before it; it still counts toward the percentage.
					if (!(encodedString.Length == 0 && code.GetChecksum(plainText) == entry.ToCharArray()[0]))
					{
						plainText += entry;
					}
				}
			}
			return new KeyValuePair<double, string>(percentOfDecoding, plainText);
		}

		/// <summary>
		/// Used for converting the data of Code 25 Interleaved into recognizable value (transforms it).
		/// </summary>
		/// <param name="encodedString">A <see cref="System.String"/> representing the modules and gaps
		/// which build up a BarCode 25 Interleaved bar code.</param>
		/// <returns>A <see cref="System.Collections.Generic.KeyValuePair"/> with a double value indicating what
		/// percentage quantity of available BarCode data has been found as readable as compared to the whole data and 
        /// containing a transformed data value.</returns>
		internal static KeyValuePair<double, string> Code25InterleavedDecode(string encodedString)
		{
			if (encodedString.Length == 0)
			{
				return new KeyValuePair<double, string>(0.0, string.Empty);
			}
			Code25Interleaved code = new Code25Interleaved();
			double scale = 100.0 / encodedString.Length;
			double percentOfDecoding = 0.0;
			string plainText = string.Empty;
			// Check start bar
			if (encodedString.Length >= 4 && encodedString.Substring(0, 4) == (Symbology1D.BarChar + Symbology1D.GapChar + Symbology1D.BarChar + Symbology1D.GapChar))
			{
				percentOfDecoding += scale * 4;
				encodedString = encodedString.Substring(4);
			}
			// Check end bar
			if (encodedString.Length >= 4 && encodedString.Substring(encodedString.Length - 4) == (Symbology1D.BarChar + Symbology1D.BarChar + Symbology1D.GapChar + Symbology1D.BarChar))
			{
				percentOfDecoding += scale * 4;
				encodedString = encodedString.Substring(0, encodedString.Length - 4);
			}
			// De-compress bar code
			while (encodedString.Length >= 14)
			{
				string bars = encodedString.Substring(0, 14);
				// The window is removed before the lookup, so an unmatched symbol is skipped
				// rather than retried at another offset.
				encodedString = encodedString.Substring(14);
				if (code.EncodingTable.ContainsValue(bars))
				{
					string entry = string.Empty;
					foreach (KeyValuePair<string, string> element in code.EncodingTable)
					{
						if (element.Value == bars)
						{
							entry = element.Key.ToString();
							break;
						}
					}
					percentOfDecoding += scale * 14;
					// Table keys are strings, so one symbol can add more than one character to the
					// text.
					plainText += entry;
				}
			}

			return new KeyValuePair<double, string>(percentOfDecoding, plainText);
		}

		/// <summary>
		/// Used for converting the data of Code 39 into recognizable value (transforms it).
		/// </summary>
		/// <param name="encodedString">A <see cref="System.String"/> representing the modules and gaps
		/// which build up a Code39 bar code.</param>
		/// <returns>A <see cref="System.Collections.Generic.KeyValuePair"/> with a double value indicating what
		/// percentage quantity of available BarCode data has been found as readable as compared to the whole data and 
        /// containing a transformed data value.</returns>
		internal static KeyValuePair<double, string> Code39Decode(string encodedString)
		{
			if (encodedString.Length == 0)
			{
				return (new KeyValuePair<double, string>(0.0, string.Empty));
			}
			Code39 code = new Code39();
			double scale = 100.0 / encodedString.Length;
			double percentOfDecoding = 0.0;
			string plainText = string.Empty;
			// Remove wrong gaps
			if (encodedString.Length >= 24)
			{
				// Every twelfth position is checked for a gap; after a removal the next check
				// lands 12 places on in the shortened string, so positions shift with each
				// removal.
				for (int i = 12; i < encodedString.Length; i += 12)
				{
					if (encodedString[i] == Symbology1D.GapChar.ToCharArray()[0])
					{
						encodedString = encodedString.Remove(i, 1);
						percentOfDecoding += scale * 1;
					}
				}
			}
			// Check start bar
			if (encodedString.Length >= 12 && encodedString.Substring(0, 12) == (Symbology1D.BarChar + Symbology1D.GapChar + Symbology1D.GapChar + Symbology1D.BarChar + Symbology1D.GapChar + Symbology1D.BarChar + Symbology1D.BarChar + Symbology1D.GapChar + Symbology1D.BarChar + Symbology1D.BarChar + Symbology1D.GapChar + Symbology1D.BarChar))
			{
				percentOfDecoding += scale * 12;
				encodedString = encodedString.Substring(12);
			}
			// Check end bar
			if (encodedString.Length >= 12 && encodedString.Substring(encodedString.Length - 12) == (Symbology1D.BarChar + Symbology1D.GapChar + Symbology1D.GapChar + Symbology1D.BarChar + Symbology1D.GapChar + Symbology1D.BarChar + Symbology1D.BarChar + Symbology1D.GapChar + Symbology1D.BarChar + Symbology1D.BarChar + Symbology1D.GapChar + Symbology1D.BarChar))
			{
				percentOfDecoding += scale * 12;
				encodedString = encodedString.Substring(0, encodedString.Length - 12);
			}
			bool lastCharIsChecksum = false;
			while (encodedString.Length >= 12)
			{
				string bars = encodedString.Substring(0, 12);
				encodedString = encodedString.Substring(12);
				if (code.EncodingTable.ContainsValue(bars))
				{
					char entry = 'a';
					foreach (KeyValuePair<char, string> element in code.EncodingTable)
					{
						if (element.Value == bars)
						{
							entry = element.Key;
							break;
						}
					}
					percentOfDecoding += scale * 12;
					// Once set, the flag stays true, so no symbol after the checksum position is
					// appended.
					if (encodedString.Length == 12 && code.GetChecksum(plainText) == entry)
					{
						lastCharIsChecksum = true;
					}
					if (!lastCharIsChecksum)
					{
						plainText += entry;
					}
				}
			}
			return new KeyValuePair<double, string>(percentOfDecoding, plainText);
		}

		/// <summary>
		/// Used for converting the data of UPCSupplement5 into recognizable value (transforms it).
		/// </summary>
		/// <param name="encodedString">A <see cref="System.String"/> representing the modules and gaps
		/// which build up a UpcSupplement5 bar code.</param>
		/// <returns>A <see cref="System.Collections.Generic.KeyValuePair"/> with a double value indicating what
		/// percentage quantity of available BarCode data has been found as readable as compared to the whole data and 
        /// containing a transformed data value.</returns>
		internal static KeyValuePair<double, string> CodeUPCSupplement5Decode(string encodedString)
		{
			UPCSupplement5 code = new UPCSupplement5();
			// Computed before the length check; with an empty input it is infinity but is not
			// used, because the method returns early.
			double scale = 100.0 / encodedString.Length;
			double percentOfDecoding = 0.0;
			string plainText = string.Empty;
			// Only the fixed length of 49 is decoded; anything else returns zero and an empty
			// string.
			if (encodedString.Length != 49)
			{
				return new KeyValuePair<double, string>(0.0, string.Empty);
			}
			// 0 in the first 4
			string first4Bars = encodedString.Substring(0, 4);
			// The four leading characters add to the percentage only when they do not match a
			// table entry, since the lookup key is then the "e" marker and not empty.
			if (string.IsNullOrEmpty(CodeUPCSupplement5FindEntry(code, first4Bars).Key))
			{
				percentOfDecoding += scale * 4;
			}
			// Remove first 4 bars
			encodedString = encodedString.Substring(4);
			// After the four leading characters, 45 remain, read as five pairs of a two-character
			// delimiter followed by a seven-character digit.
			while (encodedString.Length > 2)
			{
				string delimiter = encodedString.Substring(0, 2);
				if (delimiter == (Symbology1D.GapChar + Symbology1D.BarChar))
				{
					percentOfDecoding += scale * 2;
				}
				encodedString = encodedString.Substring(2);
				if (encodedString.Length >= 7)
				{
					string barEntry = encodedString.Substring(0, 7);
					encodedString = encodedString.Substring(7);
					KeyValuePair<string, string> keyValuePair = CodeUPCSupplement5FindEntry(code, barEntry);
					if (keyValuePair.Key != "e")
					{
						// The second character of the table key is the digit appended to the text.
						plainText += keyValuePair.Key[1];
						percentOfDecoding += 7 * scale;
					}
				}
			}
			return new KeyValuePair<double, string>(percentOfDecoding, plainText);
		}

		/// <summary>
		/// Used for converting the data of UPCSupplement2 into recognizable value (transforms it).
		/// </summary>
		/// <param name="encodedString">A <see cref="System.String"/> representing the modules and gaps
		/// which build up a UpcSupplement2 bar code.</param>
		/// <returns>A <see cref="System.Collections.Generic.KeyValuePair"/> with a double value indicating what
		/// percentage quantity of available BarCode data has been found as readable as compared to the whole data and 
        /// containing a transformed data value.</returns>
		internal static KeyValuePair<double, string> CodeUPCSupplement2Decode(string encodedString)
		{
			UPCSupplement2 code = new UPCSupplement2();
			double scale = 100.0 / encodedString.Length;
			double percentOfDecoding = 0.0;
			string plainText = string.Empty;
			// The only accepted length is 18: four leading characters plus two seven-character
			// digits.
			if (encodedString.Length != 18)
			{
				return new KeyValuePair<double, string>(0.0, string.Empty);
			}
			string extraBits = encodedString.Substring(0, 4);
			encodedString = encodedString.Substring(4);
			// The leading four characters are compared with the entry stored under the
			// empty-string key.
			if (extraBits == code.Encoding[string.Empty])
			{
				percentOfDecoding += scale * 4;
			}
			while (encodedString.Length > 0)
			{
				string entry = encodedString.Substring(0, 7);
				encodedString = encodedString.Substring(7);
				KeyValuePair<string, string> keyValuePair = CodeUPCSupplement2FindEntry(code, entry);
				if (keyValuePair.Key != "e")
				{
					plainText += keyValuePair.Key[1];
					percentOfDecoding += 7 * scale;
				}
			}
			return new KeyValuePair<double, string>(percentOfDecoding, plainText);
		}

		/// <summary>
		/// Used for converting the data of UPCE into recognizable value (transforms it).
		/// </summary>
		/// <param name="encodedString">A <see cref="System.String"/> representing the modules and gaps
		/// which build up a UPCE bar code.</param>
		/// <returns>A <see cref="System.Collections.Generic.KeyValuePair"/> with a double value indicating what
		/// percentage quantity of available BarCode data has been found as readable as compared to the whole data and 
        /// containing a transformed data value.</returns>
		internal static KeyValuePair<double, string> CodeUPCEDecode(string encodedString)
		{
			// Only length 51 is decoded: after removing three prefix and six suffix characters, 42
			// remain, which is six seven-character digits.
			if (encodedString.Length != 51)
			{
				return new KeyValuePair<double, string>(0.0, string.Empty);
			}
			// Remove prefix
			encodedString = encodedString.Substring(3);
			// Remove suffix
			encodedString = encodedString.Substring(0, encodedString.Length - 6);
			UPCE code = new UPCE();
			// Scale is based on the 42 inner characters, so prefix and suffix do not count toward
			// the percentage.
			double scale = 100.0 / encodedString.Length;
			double percentOfDecoding = 0.0;
			string plainText = string.Empty;
			bool lastCharIsChecksum = false;
			while (encodedString.Length > 0)
			{
				string entry = encodedString.Substring(0, 7);
				KeyValuePair<string, string> keyValuePair = CodeUPCEFindEntry(code, entry);
				if (keyValuePair.Key != "e")
				{
					// The first key character is taken as the system digit and is emitted once,
					// ahead of the first decoded digit.
					char systemDigit = keyValuePair.Key.ToCharArray()[0];
					char decodedValue = keyValuePair.Key.ToCharArray()[1];
					if (!lastCharIsChecksum)
					{
						plainText += systemDigit;
						lastCharIsChecksum = true;
					}
					plainText += decodedValue;
					percentOfDecoding += 7 * scale;
				}
				encodedString = encodedString.Substring(7);
			}
			return new KeyValuePair<double, string>(percentOfDecoding, plainText);
		}

		/// <summary>
		/// Used for converting the bits of UPCA into recognizable value (transforms it).
		/// </summary>
		/// <param name="encodedString">A <see cref="System.String"/> representing the modules and gaps
		/// which build up a UPCA bar code.</param>
		/// <returns>A <see cref="System.Collections.Generic.KeyValuePair"/> with a double value indicating what
		/// percentage quantity of available BarCode data has been found as readable as compared to the whole data and 
        /// containing a transformed data value.</returns>
		internal static KeyValuePair<double, string> CodeUPCADecode(string encodedString)
		{
			// Only length 95 is decoded; dropping the 3-character guards and the 5-character
			// centre leaves 84 characters, twelve seven-character digits.
			if (encodedString.Length != 95)
			{
				return new KeyValuePair<double, string>(0.0, string.Empty);
			}

            // Remove prefix
            encodedString = encodedString.Substring(3);
            // Remove suffix
            encodedString = encodedString.Substring(0, encodedString.Length - 3);
            // Remove centering
            string upcaBarsPartL = encodedString.Substring(0, 42);
            string upcaBarsPartR = encodedString.Substring(47);
            encodedString = upcaBarsPartL + upcaBarsPartR;

			UPCA code = new UPCA();
			double scale = 100.0 / encodedString.Length;
			double percentOfDecoding = 0.0;
			string plainText = string.Empty;
			while (encodedString.Length > 0)
			{
				string entry = encodedString.Substring(0, 7);
				// More than 42 characters left means the left half is being read; both branches
				// append only the second key character.
				if (encodedString.Length > 42)
				{
                    KeyValuePair<string, string> keyValuePair = CodeUPCAFindEntry(code, entry);
					if (keyValuePair.Key != "e")
					{
						char systemDigit = keyValuePair.Key.ToCharArray()[0];
						char decodedValue = keyValuePair.Key.ToCharArray()[1];
                        plainText += decodedValue;
						percentOfDecoding += 7 * scale;
					}
				}
				else
				{
					KeyValuePair<string, string> keyValuePair = CodeUPCAFindEntry(code, entry);
					if (keyValuePair.Key != "e")
					{
						char decodedValue = keyValuePair.Key.ToCharArray()[1];
                        plainText += decodedValue;
						percentOfDecoding += 7 * scale;
					}
				}
				
				encodedString = encodedString.Substring(7);
			}
			return new KeyValuePair<double, string>(percentOfDecoding, plainText);
		}

		/// <summary>
		/// Used for converting the data of EAN8 into recognizable value (transforms it).
		/// </summary>
		/// <param name="encodedString">A <see cref="System.String"/> representing the modules and gaps
		/// which build up a EAN8 bar code.</param>
		/// <returns>A <see cref="System.Collections.Generic.KeyValuePair"/> with a double value indicating what
		/// percentage quantity of available BarCode data has been found as readable as compared to the whole data and 
        /// containing a transformed data value.</returns>
		internal static KeyValuePair<double, string> CodeEAN8Decode(string encodedString)
		{
			// Only length 67 is decoded; dropping the guards and the 5-character centre leaves 56
			// characters, eight digits.
			if (encodedString.Length != 67)
			{
				return new KeyValuePair<double, string>(0.0, string.Empty);
			}
            // Remove prefix
            encodedString = encodedString.Substring(3);
            // Remove suffix
            encodedString = encodedString.Substring(0, encodedString.Length - 3);
            // Remove centering
            string ean8BarsPart1 = encodedString.Substring(0, 28);
            string ean8BarsPart2 = encodedString.Substring(33);
            encodedString = ean8BarsPart1 + ean8BarsPart2;
			EAN8 code = new EAN8();
			double scale = 100.0 / encodedString.Length;
			double percentOfDecoding = 0.0;
			string plainText = string.Empty;
			while (encodedString.Length > 0)
			{
				string entry = encodedString.Substring(0, 7);
				KeyValuePair<string, string> keyValuePair = CodeEAN8FindEntry(code, entry);
				if (keyValuePair.Key != "e")
				{
					char decodedValue = keyValuePair.Key.ToCharArray()[1];
					plainText += decodedValue;
					percentOfDecoding += 7 * scale;
				}
				encodedString = encodedString.Substring(7);
			}
			return new KeyValuePair<double, string>(percentOfDecoding, plainText);
		}

		/// <summary>
		/// Used for converting the data of EAN13 into recognizable value (transforms it).
		/// </summary>
		/// <param name="encodedString">A <see cref="System.String"/> representing the modules and gaps
		/// which build up a EAN13 bar code.</param>
		/// <returns>A <see cref="System.Collections.Generic.KeyValuePair"/> with a double value indicating what
		/// percentage quantity of available BarCode data has been found as readable as compared to the whole data and 
        /// containing a transformed data value.</returns>
		internal static KeyValuePair<double, string> CodeEAN13Decode(string encodedString)
		{
			// Only length 97 is decoded; dropping the guards and a 7-character middle leaves 84
			// characters, twelve digits.
			if (encodedString.Length != 97)
			{
				return new KeyValuePair<double, string>(0.0, string.Empty);
			}
            // Remove prefix
            encodedString = encodedString.Substring(3);
            // Remove suffix
            encodedString = encodedString.Substring(0, encodedString.Length - 3);
            // Remove centering
            string ean13BarsPart1 = encodedString.Substring(0, 42);
            string ean13BarsPart2 = encodedString.Substring(49);
            encodedString = ean13BarsPart1 + ean13BarsPart2;

			EAN13 code = new EAN13();
			double scale = 100.0 / encodedString.Length;
			double percentOfDecoding = 0.0;
			string plainText = string.Empty;
			bool firstDecodedEntry = false;
			while (encodedString.Length > 0)
			{
				string entry = encodedString.Substring(0, 7);
				// For the left six digits, the first matched one also prepends its key's first
				// character, so the text can hold thirteen characters.
				if (encodedString.Length > 42)
				{
					KeyValuePair<string, string> keyValuePair = CodeEAN13FindEntry(code, entry);
					if (keyValuePair.Key != "e")
					{
						char systemDigit = keyValuePair.Key.ToCharArray()[0];
						char decodedValue = keyValuePair.Key.ToCharArray()[1];
						// Add system digit and decodedValue
						if (!firstDecodedEntry)
						{
                            plainText += systemDigit;
                            plainText += decodedValue;
							firstDecodedEntry = true;
							percentOfDecoding += 7 * scale;
						}
						else
						{
							plainText += decodedValue;
							percentOfDecoding += 7 * scale;
						}
					}
				}
				else
				{
					KeyValuePair<string, string> keyValuePair = CodeEAN13FindEntry(code, entry);
					if (keyValuePair.Key != "e")
					{
						char decodedValue = keyValuePair.Key.ToCharArray()[1];
						plainText += decodedValue;
						percentOfDecoding += 7 * scale;
					}
				}
				encodedString = encodedString.Substring(7);
			}
			return new KeyValuePair<double, string>(percentOfDecoding, plainText);
		}

		/// <summary>
		/// Used for converting the data of CodeMSI into recognizable value (transforms it).
		/// </summary>
		/// <param name="encodedString">A <see cref="System.String"/> representing the modules and gaps
		/// which build up a CodeMSI bar code.</param>
		/// <returns>A <see cref="System.Collections.Generic.KeyValuePair"/> with a double value indicating what
		/// percentage quantity of available BarCode data has been found as readable as compared to the whole data and 
        /// containing a transformed data value.</returns>
		internal static KeyValuePair<double, string> CodeMSIDecode(string encodedString)
		{
			if (encodedString.Length == 0)
			{
				return new KeyValuePair<double, string>(0.0, string.Empty);
			}
			CodeMSI code = new CodeMSI();
			double scale = 100.0 / encodedString.Length;
			double percentOfDecoding = 0.0;
			string plainText = string.Empty;
			// Inputs shorter than 19 characters are never examined and return zero with an empty
			// text.
			if (encodedString.Length >= 19)
			{
				string startBars = encodedString.Substring(0, 3);
				encodedString = encodedString.Substring(3);
				if (startBars == Symbology1D.BarChar + Symbology1D.BarChar + Symbology1D.GapChar)
				{
					percentOfDecoding += startBars.Length * scale;
				}
				// The four trailing characters are removed whether or not they match the stop
				// pattern.
				string endBars = encodedString.Substring(encodedString.Length - 4);
				encodedString = encodedString.Substring(0, encodedString.Length - 4);
				if (endBars == Symbology1D.BarChar + Symbology1D.GapChar + Symbology1D.GapChar + Symbology1D.BarChar)
				{
					percentOfDecoding += endBars.Length * scale;
				}
				while (encodedString.Length >= 12)
				{
					string entry = encodedString.Substring(0, 12);
					if (encodedString.Length > 12)
					{
						encodedString = encodedString.Substring(12);
					}
					else
					{
						// The last window keeps only its 12 characters; the substring from zero
						// equals the whole remainder.
						entry = encodedString.Substring(0);
						encodedString = string.Empty;
					}
					char value = CodeMSIFindEntry(code, entry);
					if (value != 'e')
					{
						// With a full symbol still remaining this is not the last symbol, so it is
						// always kept.
						if (encodedString.Length >= 12)
						{
							plainText += value;
							percentOfDecoding += 12 * scale;
						}
						else if ((plainText.Length > 0) && (code.GetChecksum(plainText) != value.ToString()))
						{
                            plainText += value;
							percentOfDecoding += 12 * scale;
                        }
						else
						{
							percentOfDecoding += 12 * scale;
						}
					}
				}
			}
			return new KeyValuePair<double, string>(percentOfDecoding, plainText);
		}

		/// <summary>
		/// Used for converting the data of Codebar into recognizable value (transforms it).
		/// </summary>
		/// <param name="encodedString">A <see cref="System.String"/> representing the modules and gaps
		/// which build up a CodeBarDecode bar code.</param>
		/// <returns>A <see cref="System.Collections.Generic.KeyValuePair"/> with a double value indicating what
		/// percentage quantity of available BarCode data has been found as readable as compared to the whole data and 
        /// containing a transformed data value.</returns>
		internal static KeyValuePair<double, string> CodeBarDecode(string encodedString)
		{
			if (encodedString.Length == 0)
			{
				return new KeyValuePair<double, string>(0.0, string.Empty);
			}
			Codebar code = new Codebar();
			double scale = 100.0 / encodedString.Length;
			double percentOfDecoding = 0.0;
			string plainText = string.Empty;
			// Inputs shorter than 29 characters return zero with an empty text.
			if (encodedString.Length >= 29)
			{
				string startBars = encodedString.Substring(0, 10);
				encodedString = encodedString.Substring(10);
				char tempValue = CodeBarFindEntry(code, startBars);
				if (tempValue == code.Prefix)
				{
					percentOfDecoding += scale * 10;
				}
				// The trailing ten characters are removed as the stop symbol whether or not they
				// match the prefix entry.
				startBars = encodedString.Substring(encodedString.Length - 10);
				encodedString = encodedString.Substring(0, encodedString.Length - 10);
				tempValue = CodeBarFindEntry(code, startBars);
				if (tempValue == code.Prefix)
				{
					percentOfDecoding += scale * 10;
				}
				while (encodedString.Length >= 9)
				{
					if (encodedString.Length > 9)
					{
						// A leading gap is skipped as a separator, except when exactly 10 or 12
						// characters remain, where it may belong to a wide symbol.
						if (encodedString.Length != 10 && encodedString.Length != 12 && encodedString[0] == Symbology1D.GapChar.ToCharArray()[0])
						{
							encodedString = encodedString.Substring(1);
							percentOfDecoding += scale;
						}
					}
					bool entryDecoded = false;
					string entry = encodedString.Substring(0, 9);
					tempValue = CodeBarFindEntry(code, entry);
					int entryDecodedLength = 0;
					// On a miss at nine characters, twelve and then ten character windows are
					// tried; if all fail, nine characters are skipped.
					if (tempValue == 'e')
					{
						if (encodedString.Length >= 12 && entryDecoded == false)
						{
							entry = encodedString.Substring(0, 12);
							tempValue = CodeBarFindEntry(code, entry);
							if (tempValue != 'e')
							{
								entryDecoded = true;
								entryDecodedLength = 12;
								plainText += tempValue;
							}
						}
						if (encodedString.Length >= 10 && entryDecoded == false)
						{
							entry = encodedString.Substring(0, 10);
							tempValue = CodeBarFindEntry(code, entry);

							if (tempValue != 'e')
							{
								entryDecoded = true;
								entryDecodedLength = 10;
								plainText += tempValue;
							}
						}
						if (!entryDecoded)
						{
							entryDecodedLength = 9;
						}
					}
					else
					{
						plainText += tempValue;
						entryDecodedLength = 9;
					}

					encodedString = encodedString.Substring(entryDecodedLength);
					// Skipped unmatched characters are also added to the percentage.
					percentOfDecoding += scale * entryDecodedLength;
				}
			}
			return new KeyValuePair<double, string>(percentOfDecoding, plainText);
		}

		/// <summary>
		/// Used for converting the data of Code93 into recognizable value (transforms it).
		/// </summary>
		/// <param name="encodedString">A <see cref="System.String"/> representing the modules and gaps
		/// which build up a Code93 bar code.</param>
		/// <returns>A <see cref="System.Collections.Generic.KeyValuePair"/> with a double value indicating what
		/// percentage quantity of available BarCode data has been found as readable as compared to the whole data and 
        /// containing a transformed data value.</returns>
		internal static KeyValuePair<double, string> Code93Decode(string encodedString)
		{
			if (encodedString.Length == 0)
			{
				return new KeyValuePair<double, string>(0.0, string.Empty);
			}
			Code93 code = new Code93();
			double scale = 100.0 / encodedString.Length;
			double percentOfDecoding = 0.0;
			string plainText = string.Empty;
			// Check end nibble
			if (encodedString.Length >= 1 && encodedString[encodedString.Length - 1] == Symbology1D.BarChar.ToCharArray()[0])
			{
				encodedString = encodedString.Substring(0, encodedString.Length - 1);
				percentOfDecoding += scale * 1;
			}
			// Check start bar
			if (encodedString.Length >= 9 && encodedString.Substring(0, 9) == (Symbology1D.BarChar + Symbology1D.GapChar + Symbology1D.BarChar + Symbology1D.GapChar + Symbology1D.BarChar + Symbology1D.BarChar + Symbology1D.BarChar + Symbology1D.BarChar + Symbology1D.GapChar))
			{
				percentOfDecoding += scale * 9;
				encodedString = encodedString.Substring(9);
			}
			// Check end bar
			if (encodedString.Length >= 9 && encodedString.Substring(encodedString.Length - 9) == (Symbology1D.BarChar + Symbology1D.GapChar + Symbology1D.BarChar + Symbology1D.GapChar + Symbology1D.BarChar + Symbology1D.BarChar + Symbology1D.BarChar + Symbology1D.BarChar + Symbology1D.GapChar))
			{
				percentOfDecoding += scale * 9;
				encodedString = encodedString.Substring(0, encodedString.Length - 9);
			}
			while (encodedString.Length >= 9)
			{
				string entryPart = encodedString.Substring(0, 9);
				encodedString = encodedString.Substring(9);
				if (code.EncodingTable.ContainsValue(entryPart))
				{
					char entry = 'a';
					foreach (KeyValuePair<char, string> element in code.EncodingTable)
					{
						if (element.Value == entryPart)
						{
							entry = element.Key;
							break;
						}
					}
					percentOfDecoding += scale * 9;
					plainText += entry;
					// Test for checksum
					if (encodedString.Length == 18)
					{
						char checksumFirstPart = 'a';
						char checksumSecondPart = 'a';
						string c = encodedString.Substring(0, 9);
						string k = encodedString.Substring(9);
						foreach (KeyValuePair<char, string> element in code.EncodingTable)
						{
							if (element.Value == c)
							{
								checksumFirstPart = element.Key;
							}
							if (element.Value == k)
							{
								checksumSecondPart = element.Key;
							}
						}
						// On a mismatch the two symbols stay in the input and are decoded as
						// ordinary text.
						if (code.GetChecksum(plainText) == (checksumFirstPart.ToString() + checksumSecondPart.ToString()))
						{
							encodedString = string.Empty;
							percentOfDecoding += scale * 18;
						}
					}
				}
			}
			return new KeyValuePair<double, string>(percentOfDecoding, plainText);
		}

		/// <summary>
		/// Used for converting the data of Code11 into recognizable value (transforms it).
		/// </summary>
		/// <param name="encodedString">A <see cref="System.String"/> representing the modules and gaps
		/// which build up a Code11 bar code.</param>
		/// <returns>A <see cref="System.Collections.Generic.KeyValuePair"/> with a double value indicating what
		/// percentage quantity of available BarCode data has been found as readable as compared to the whole data and 
        /// containing a transformed data value.</returns>
		internal static KeyValuePair<double, string> Code11Decode(string encodedString)
		{
			Code11 code = new Code11();
			// An empty input gives infinity here, yet the loop never runs and the result is zero.
			double scale = 100.0 / encodedString.Length;
			double percentOfDecoding = 0.0;
			bool firstRun = true;
			string plainText = string.Empty;

			// Remove start and end bar;
			if (encodedString.Length >= 14)
			{
				string startBar = encodedString.Substring(0, 7);
				string endBar = encodedString.Substring(encodedString.Length - 7);
				encodedString = encodedString.Substring(7);
				encodedString = encodedString.Substring(0, encodedString.Length - 7);
				// Start and end are accepted only as the same valid symbol; otherwise both are
				// still removed but not counted.
				if (startBar == endBar && code.EncodingTable.ContainsValue(startBar) && code.EncodingTable.ContainsValue(endBar))
				{
					percentOfDecoding += scale * 14;
					firstRun = false;
				}
			}
			while (encodedString.Length > 0)
			{
				// The loop alternates between reading one symbol and consuming the single
				// separator after it.
				if (firstRun)
				{
					string entry = string.Empty;
					if (encodedString.Length == 6)
					{
						entry = encodedString;
						encodedString = string.Empty;
					}
					else if (encodedString.Length > 6)
					{
						// A bar at position six means the symbol is seven characters wide;
						// otherwise it is six.
						if (encodedString[6] == System.Convert.ToChar(Symbology1D.BarChar))
						{
							entry = encodedString.Substring(0, 7);
							encodedString = encodedString.Remove(0, 7);
						}
						else
						{
							entry = encodedString.Substring(0, 6);
							encodedString = encodedString.Remove(0, 6);
						}
					}
					if (code.EncodingTable.ContainsValue(entry))
					{
						string entryChar = string.Empty;
						foreach (KeyValuePair<char, string> element in code.EncodingTable)
						{
							if (element.Value == entry)
							{
								entryChar = element.Key.ToString();
								break;
							}
						}
						// A symbol is appended only while more than one character follows and it
						// does not equal the running checksum.
						if (encodedString.Length > 1 && code.GetChecksum(plainText) != entryChar)
						{
							percentOfDecoding += entry.Length * scale;
							plainText += entryChar;
						}
						else if (encodedString.Length == 1 && code.GetChecksum(plainText) == entryChar)
						{
							percentOfDecoding += entry.Length * scale;
						}
					}
					firstRun = false;
				}
				else
				{
					if (encodedString[0] == Symbology1D.GapChar.ToCharArray()[0])
					{
						percentOfDecoding += scale;
					}
					encodedString = encodedString.Remove(0, 1);
					firstRun = true;
				}
			}
			return new KeyValuePair<double, string>(percentOfDecoding, plainText);
		}

		/// <summary>
		/// Helper method for checking tables of CodeEan8 for specific bit-entries.
		/// </summary>
		/// <param name="codeEan8">A <see cref="CodeEAN8"/> instance that is to be searched for specific bit-entries
		/// corresponding to individual EAN8 barcode values.</param>
		/// <param name="currentEntry">A <see cref="System.String"/> object representing the specific bit-entry that is
		/// to be searched for the object of <paramref name="codeEan8"/>.</param>
		/// <returns>A <see cref="System.Collections.Generic.KeyValuePair"/> representing the found value record.</returns>
		private static KeyValuePair<string, string> CodeEAN8FindEntry(EAN8 codeEan8, string currentEntry)
		{
			// "e" marks a miss; callers test the key against it before indexing its second
			// character.
			KeyValuePair<string, string> keyValuePair = new KeyValuePair<string, string>("e", "0000000");
			foreach (KeyValuePair<string, string> item in codeEan8.Encoding)
			{
				if (item.Value == currentEntry)
				{
					keyValuePair = item;
					break;
				}
			}
			return keyValuePair;
		}

		/// <summary>
		/// Helper method for checking tables of CodeEan13 for specific bit-entries.
		/// </summary>
		/// <param name="codeEan13">A <see cref="CodeEAN13"/> instance that is to be searched for specific bit-entries
		/// corresponding to individual EAN13 barcode values.</param>
		/// <param name="currentEntry">A <see cref="System.String"/> object representing the specific bit-entry that is
		/// to be searched for the object of <paramref name="codeEan13"/>.</param>
		/// <returns>A <see cref="System.Collections.Generic.KeyValuePair"/> representing the found value record.</returns>
		private static KeyValuePair<string, string> CodeEAN13FindEntry(EAN13 codeEan13, string currentEntry)
		{
			KeyValuePair<string, string> keyValuePair = new KeyValuePair<string, string>("e", "0000000");
			foreach (KeyValuePair<string, string> item in codeEan13.Encoding)
			{
				if (item.Value == currentEntry)
				{
					keyValuePair = item;
					break;
				}
			}
			return keyValuePair;
		}

		/// <summary>
		/// Helper method for checking tables of CodeMSI for specific bit-entries.
		/// </summary>
		/// <param name="codeMsi">A <see cref="CodeMSI"/> instance that is to be searched for specific bit-entries
		/// corresponding to individual BarCodeMSI barcode values.</param>
		/// <param name="currentEntry">A <see cref="System.String"/> object representing the specific bit-entry that is
		/// to be searched for the object of <paramref name="codeMsi"/>.</param>
		/// <returns>A <see cref="System.Char"/> representing the found value.</returns>
		private static char CodeMSIFindEntry(CodeMSI codeMsi, string currentEntry)
		{
			char keyValuePair = 'e';
			foreach (KeyValuePair<char, string> item in codeMsi.EncodingTable)
			{
				if (item.Value == currentEntry)
				{
					keyValuePair = item.Key;
					break;
				}
			}
			return keyValuePair;
		}

		/// <summary>
		/// Helper method for checking tables of Codebar for specific bit-entries.
		/// </summary>
		/// <param name="codebar">A <see cref="Codebar"/> instance that is to be searched for specific bit-entries
		/// corresponding to individual BarCode Codebar barcode values.</param>
		/// <param name="currentEntry">A <see cref="System.String"/> object representing the specific bit-entry that is
		/// to be searched for the object of <paramref name="codebar"/>.</param>
		/// <returns>A <see cref="System.Char"/> representing the found value.</returns>
		private static char CodeBarFindEntry(Codebar codebar, string currentEntry)
		{
			char keyValuePair = 'e';
			foreach(KeyValuePair<char, string> item in codebar.EncodingTable)
			{
				if (item.Value == currentEntry)
				{
					keyValuePair = item.Key;
					break;
				}
			}
			return keyValuePair;
		}

		/// <summary>
		/// Helper method for checking tables of UPCE for specific bit-entries.
		/// </summary>
		/// <param name="codeUPCE">A <see cref="UPCE"/> instance that is to be searched for specific bit-entries
		/// corresponding to individual UPCE barcode value.</param>
		/// <param name="currentEntry">A <see cref="System.String"/> object representing the specific bit-entry that is
		/// to be searched for the object of <paramref name="codeUPCE"/>.</param>
		/// <returns>A <see cref="System.Collections.Generic.KeyValuePair"/> representing the found value record.</returns>
		private static KeyValuePair<string, string> CodeUPCEFindEntry(UPCE codeUPCE, string currentEntry)
		{
			KeyValuePair<string, string> keyValuePair = new KeyValuePair<string, string>("e", "0000000");
			foreach (KeyValuePair<string, string> item in codeUPCE.Encoding)
			{
				if (item.Value == currentEntry)
				{
					keyValuePair = item;
					break;
				}
			}
			return keyValuePair;
		}

		/// <summary>
		/// Helper method for checking tables of UpcA for specific bit-entries.
		/// </summary>
		/// <param name="codeUPCA">A <see cref="UPCA"/> instance that is to be searched for specific bit-entries
		/// corresponding to individual UPCA barcode values.</param>
		/// <param name="currentEntry">A <see cref="System.String"/> object representing the specific bit-entry that is
		/// to be searched for the object of <paramref name="codeUPCA"/>.</param>
		/// <returns>A <see cref="System.Collections.Generic.KeyValuePair"/> representing the found value record.</returns>
		private static KeyValuePair<string, string> CodeUPCAFindEntry(UPCA codeUPCA, string currentEntry)
		{
			KeyValuePair<string, string> keyValuePair = new KeyValuePair<string, string>("e", "0000000");
			foreach (KeyValuePair<string, string> item in codeUPCA.Encoding)
			{
				if (item.Value == currentEntry)
				{
					keyValuePair = item;
					break;
				}
			}
			return keyValuePair;
		}

		/// <summary>
		/// Helper method for checking tables of UpcSupplement5 for specific bit-entries.
		/// </summary>
		/// <param name="code">A <see cref="UPCSupplement5"/> instance that is to be searched for specific bit-entries
		/// corresponding to individual Upc supplement 5 value.</param>
		/// <param name="currentEntry">A <see cref="System.String"/> object representing the specific bit-entry that is
		/// to be searched for the object of <paramref name="code"/>.</param>
		/// <returns>A <see cref="System.Collections.Generic.KeyValuePair"/> representing the found value record.</returns>
		private static KeyValuePair<string, string> CodeUPCSupplement5FindEntry(UPCSupplement5 code, string currentEntry)
		{
			KeyValuePair<string, string> keyValuePair = new KeyValuePair<string, string>("e", "0000000");
			foreach (KeyValuePair<string, string> item in code.Encoding)
			{
				if (item.Value == currentEntry)
				{
					keyValuePair = item;
					break;
				}
			}
			return keyValuePair;
		}

		/// <summary>
		/// Helper method for checking tables of UpcSupplement2 for specific bit-entries.
		/// </summary>
		/// <param name="code">A <see cref="UPCSupplement2"/> instance that is to be searched for specific bit-entries
		/// corresponding to individual Upc supplement 2 value.</param>
		/// <param name="currentEntry">A <see cref="System.String"/> object representing the specific bit-entry that is
		/// to be searched for the object of <paramref name="code"/>.</param>
		/// <returns>A <see cref="System.Collections.Generic.KeyValuePair"/> representing the found value record.</returns>
		private static KeyValuePair<string, string> CodeUPCSupplement2FindEntry(UPCSupplement2 code, string currentEntry)
		{
			KeyValuePair<string, string> keyValuePair = new KeyValuePair<string, string>("e", "0000000");
			foreach (KeyValuePair<string, string> item in code.Encoding)
			{
				if (item.Value == currentEntry)
				{
					keyValuePair = item;
					break;
				}
			}
			return keyValuePair;
		}

		/// <summary>
		/// Helper method for decoding an array of values into a decoded <see cref="System.String"/> object.
		/// </summary>
		/// <param name="valuesStack">A <see cref="System.Collections.Generic.List"/> of integer values that
		/// are to be transformed to a readable data.</param>
		/// <returns>A <see cref="System.String"/> that contains the readable data of the transformed entries.</returns>
		private static string Code128DecodeString(List<int> valuesStack)
		{
			Code128A codeSetA = new Code128A();
			Code128B codeSetB = new Code128B();
            Code128C codeSetC = new Code128C();
			// Values whose start code has not been seen yet are not appended to any set.
			int count = 0;
			int startCode = 0;
			string plainText = string.Empty;
			if (valuesStack.Count > 0)
			{
				bool terminateLoop = false;
				bool first = false;
				// Format start code can appear in any place there is no mapping between sets
				while (count < valuesStack.Count)
				{
                    // 99/105: code set C, 100/104: code set B, 101/103: code set A
                    if (valuesStack[count] == 99 || valuesStack[count] == 105 || valuesStack[count] == 100 || valuesStack[count] == 104 || valuesStack[count] == 101 || valuesStack[count] == 103)
					{
						// Only the first code in a row of consecutive set codes becomes the active
						// set; a second adjacent one is decoded as data.
						if (first == false)
						{
							startCode = valuesStack[count];
							first = true;
							count++;
							continue;
						}
					}
					// The final value is treated as the checksum and is not appended when it
					// matches the checksum of all values before it.
					if (count == valuesStack.Count - 1)// End was reached check for last item (Now checksum)
					{
						int[] tempArray = new int[valuesStack.Count - 1];
						if (tempArray.Length > 0)
						{
							// Copies every value before the checksum, start code included, as
							// input to the checksum.
							for (int i = 0; i < count; i++)
							{
								tempArray[i] = valuesStack[i];
							}
							if (Code128.GetChecksum(tempArray) == valuesStack[valuesStack.Count - 1])
							{
								terminateLoop = true;
							}
						}
					}
					if (terminateLoop == false)
					{
						if (startCode == 99 || startCode == 105)
						{
							plainText += codeSetC.CodeSet[valuesStack[count]];
						}
						else if (startCode == 100 || startCode == 104)
						{
							plainText += codeSetB.Charset[valuesStack[count]];
						}
						else if (startCode == 101 || startCode == 103)
						{
							plainText += codeSetA.Charset[valuesStack[count]];
						}
					}
					// Resetting here lets a later set code switch the active set mid-string.
					first = false;
					count++;
				}
			}
			return plainText;
		}
	}

}
