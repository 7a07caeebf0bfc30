/*
 * Decodes one source map segment in base64 VLQ into a list of signed integers. Each character
 * gives a 6-bit digit. Its low 5 bits are data, placed at positions that rise by 5 bits with each
 * digit, and bit 0x20 says another digit follows. When a digit without that bit ends a value, the
 * value's lowest bit is the sign and the remaining bits are the magnitude.
 */
namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    using System;
    using System.Collections.Generic;

    public class VlqCodeSequence
    {
        private const string Base64CodeTable = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";
        private const string CharErrorFormat = "Invalid source mapping character: '{0}'.";
        private const string CodeErrorFormat = "Invalid source mapping sequence: '{0}'.";
        private const int VlqCodeMask = 0x1F;
        private const int VlqNextMask = 0x20;
        private const int VlqCodeShift = 5;
        private const int SignBitMask = 0x1;
        private const int SignBitShift = 1;

        private readonly List<int> sequenceValues;

        private VlqCodeSequence()
        {
            this.sequenceValues = new List<int>();
        }

        public static VlqCodeSequence ParseCodeSequence(string textContents)
        {
            var vlqCodeSequence = new VlqCodeSequence();
            // Null or empty text yields an empty sequence, for which GetValueOrDefault returns 0
            // at every index.
            if (!string.IsNullOrEmpty(textContents))
            {
                var value = 0;
                var shift = 0;
                foreach (var code in textContents)
                {
                    // A character outside the table raises a FormatException that names it.
                    var codeValue = Base64CodeTable.IndexOf(code);
                    if (codeValue < 0)
                    {
                        var errorMessage = string.Format(CharErrorFormat, code);
                        throw new FormatException(errorMessage);
                    }

                    // Example: digits 33 then 1 give 1 + (1 << 5) = 33; the second digit lacks
                    // 0x20, so the value ends, its sign bit is set, and the result is -(33 >> 1) =
                    // -16.
                    value |= (codeValue & VlqCodeMask) << shift;
                    shift += VlqCodeShift;

                    if ((codeValue & VlqNextMask) == 0)
                    {
                        if ((value & SignBitMask) != 0)
                        {
                            value = -(value >> SignBitShift);
                        }
                        else
                        {
                            value >>= SignBitShift;
                        }

                        vlqCodeSequence.AddSequenceValue(value);
                        value = 0;
                        shift = 0;
                    }
                }

                // Text ending on a digit that still had the continuation bit leaves shift nonzero,
                // so a cut-off value is rejected instead of being dropped.
                if ((value != 0) || (shift != 0))
                {
                    var errorMessage = string.Format(CodeErrorFormat, textContents);
                    throw new FormatException(errorMessage);
                }
            }

            return vlqCodeSequence;
        }

        public int GetValueOrDefault(int sequenceIndex)
        {
            // An index past the decoded count, as with a short segment, reads as 0, which
            // ParseSourceMap adds as no change.
            if (sequenceIndex < this.sequenceValues.Count)
            {
                return this.sequenceValues[sequenceIndex];
            }

            return 0;
        }

        private void AddSequenceValue(int sequenceValue)
        {
            this.sequenceValues.Add(sequenceValue);
        }
    }
}
