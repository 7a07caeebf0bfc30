using System;

namespace Telerik.Windows.Controls.Map
{
    internal class DbfField
    {
        /// <summary>
        /// 32 bytes field header
        /// </summary>
        public string FieldName { get;  set; } // byte[11] - ASCII data

        /// <summary>
        /// Type of field
        /// </summary>
        public byte FieldType { get;  set; } // byte - ASCII data
        
        /// <summary>
        /// 32-bit unsigned binary; system normally maintains this value automatically
        /// </summary>
        public uint FieldDataAddress { get; set; }

        /// <summary>
        /// This value shoud be less than 32
        /// </summary>
        public byte FieldLengthInBytes { get; set; } //// Binary
        public byte NumberOfDecimalPlaces { get; set; }
        public byte FieldFlags { get; set; }
        public uint NextAutoIncrementValue { get; set; }
        public byte AutoIncrementStepValue { get; set; }
        public byte[] ReservedBytes { get; set; }
    }
}
