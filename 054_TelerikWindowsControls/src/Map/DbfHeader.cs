/*
 * Parses the dBASE header at the start of a DBF file, from a stream or from a byte buffer, into
 * the record count, header length, record length, text encoding and a list of field descriptors.
 * The stream path throws NotSupportedException when the file type byte is unknown. The buffer path
 * stores that failure in Error instead, and returns null when the buffer is shorter than the
 * header length it declares. CreateExtendedPropertySet turns the field list into typed properties,
 * and DbfReader uses RecordsOffset and RecordLength to walk the records.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a dBASE header which defines the structure of the file.
    /// </summary>
    internal class DbfHeader
    {
        private const string InvalidFormat = "The DBF file is invalid or has unsupported format.";
        /// <summary>
        /// The first byte of the file must be one of these type values. Both parsing paths check it
        /// before reading anything else.
        /// </summary>
        private readonly byte[] allowedTypes = new byte[] { 0x02, 0x03, 0x30, 0x43, 0x63, 0x83, 0x8b, 0xcb, 0xf5, 0xfb };
        private Collection<DbfField> fields = new Collection<DbfField>();
        private ushort recordsOffset;
        private ushort recordLength;
        private uint recordCount;
        /// <summary>
        /// Set once from the caller's encoding or, when that is null, from the language driver
        /// byte. It decodes field names here and, through the Encoding property, is available for
        /// string values later.
        /// </summary>
        private Encoding textEncoding;
        /// <summary>
        /// The byte 0x0d ends the list of 32-byte field descriptors.
        /// </summary>
        private const int EndOfLineMarker = 0x0d;
        /// <summary>
        /// Set only by the byte-array Create, which reports format problems here instead of
        /// throwing.
        /// </summary>
        private Exception error;

        /// <summary>
        /// Initializes a new instance of the <see cref="DbfHeader"/> class.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <param name="encoding">The encoding.</param>
        public DbfHeader(Stream stream, Encoding encoding)
        {
            // The reader is not disposed, so the caller's stream stays open and is left positioned
            // just past the descriptor terminator.
            BinaryReader reader = new BinaryReader(stream);
            byte fileType = reader.ReadByte(); // should be allowedTypes
            if (this.allowedTypes.Contains(fileType))
            {
                // Skips the three date bytes. Together with the reads below, this consumes exactly
                // the 32-byte file header, so the loop starts on the first field descriptor.
                reader.BaseStream.Seek(3, SeekOrigin.Current); // last update
                this.recordCount = reader.ReadUInt32();
                this.recordsOffset = reader.ReadUInt16();
                this.recordLength = reader.ReadUInt16();
                ushort reservedBytes = reader.ReadUInt16();
                byte incompleteTransaction = reader.ReadByte();
                byte encryptionFlag = reader.ReadByte();
                uint freeRecordThread = reader.ReadUInt32();
                byte[] reservedMultiUser = reader.ReadBytes(8);
                byte mdxFlag = reader.ReadByte();
                byte languageDriverId = reader.ReadByte();
                this.textEncoding = encoding != null ? encoding : DbfEncoding.GetEncoding(languageDriverId);
                ushort reservedBytes2 = reader.ReadUInt16();
                // Each pass consumes one 32-byte descriptor: 11 name bytes, the type, a 4-byte
                // address, the length, the decimal count, the flags, a 4-byte auto-increment
                // value, the step and 8 reserved bytes.
                while (reader.PeekChar() != DbfHeader.EndOfLineMarker)
                {
                    DbfField currentField = new DbfField();
                    byte[] charName = reader.ReadBytes(11);
                    // Names are padded with zero bytes to 11 characters. CITY followed by seven
                    // zero bytes therefore decodes to CITY.
                    currentField.FieldName = this.textEncoding.GetString(charName, 0, 11).Replace("\0", string.Empty);
                    currentField.FieldType = reader.ReadByte();
                    currentField.FieldDataAddress = reader.ReadUInt32();
                    currentField.FieldLengthInBytes = reader.ReadByte();
                    currentField.NumberOfDecimalPlaces = reader.ReadByte();
                    currentField.FieldFlags = reader.ReadByte();
                    currentField.NextAutoIncrementValue = reader.ReadUInt32();
                    currentField.AutoIncrementStepValue = reader.ReadByte();
                    currentField.ReservedBytes = reader.ReadBytes(8);
                    this.fields.Add(currentField);
                }

                // Consumes the 0x0d terminator so the stream stands on the byte after the
                // descriptors.
                reader.ReadByte(); // EOL
            }
            else
            {
                throw new NotSupportedException(DbfHeader.InvalidFormat);
            }
        }

        /// <summary>
        /// Prevents a default instance of the <see cref="DbfHeader"/> class from being created.
        /// </summary>
        protected DbfHeader()
        {
        }

        /// <summary>
        /// Gets or sets the encoding used to read the string fields.
        /// </summary>
        internal Encoding Encoding
        {
            get { return this.textEncoding; }
            set { this.textEncoding = value; }
        }

        /// <summary>
        /// Gets the number of bytes in the header.
        /// </summary>
        internal ushort RecordsOffset
        {
            get { return this.recordsOffset; }
        }

        /// <summary>
        /// Gets the length of a single record.
        /// </summary>
        internal ushort RecordLength
        {
            get { return this.recordLength; }
        }

        /// <summary>
        /// Gets the collection of fields.
        /// </summary>
        internal Collection<DbfField> Fields
        {
            get
            {
                return this.fields;
            }
        }

        /// <summary>
        /// Gets the number of records.
        /// </summary>
        internal uint RecordCount
        {
            get { return this.recordCount; }
        }

        /// <summary>
        /// Gets the error returned from the creation of the instance.
        /// </summary>
        internal Exception Error
        {
            get { return this.error; }
        }

        /// <summary>
        /// Stream-based factory. Unlike the byte-array overload, it lets the constructor's
        /// NotSupportedException propagate to the caller.
        /// </summary>
        internal static DbfHeader Create(Stream stream, Encoding encoding)
        {
            DbfHeader dbfHeader = new DbfHeader(stream, encoding);
            return dbfHeader;
        }

        /// <summary>
        /// Parses a header from an in-memory buffer at fixed offsets, reading only the first 19
        /// bytes of each descriptor (no auto-increment or reserved bytes). Returns null when the
        /// buffer is shorter than the declared header length. Returns an instance with Error set
        /// when the type byte is unknown or a descriptor would run past the buffer.
        /// </summary>
        internal static DbfHeader Create(byte[] part, Encoding encoding)
        {
            // Uses the protected constructor, so no stream is read.
            DbfHeader dbfHeader = new DbfHeader();

            byte fileType = part[0];
            if (dbfHeader.allowedTypes.Contains(fileType))
            {
                dbfHeader.recordCount = BitConverter.ToUInt32(part, 0x04);
                dbfHeader.recordsOffset = BitConverter.ToUInt16(part, 0x08);
                int byteCountOfPart = part.Length;
                // recordsOffset is the header length in bytes. A 200-byte buffer with a declared
                // offset of 257 cannot hold every descriptor, so null is returned.
                if (byteCountOfPart >= dbfHeader.recordsOffset)
                {
                    dbfHeader.recordLength = BitConverter.ToUInt16(part, 0x0a);
                    byte languageDriverId = part[0x1d];
                    dbfHeader.textEncoding = encoding != null ? encoding : DbfEncoding.GetEncoding(languageDriverId);
                    // Field descriptors start right after the 32-byte file header.
                    int index = 0x20;
                    while (part[index] != DbfHeader.EndOfLineMarker)
                    {
                        DbfField currentField = new DbfField();
                        currentField.FieldName = dbfHeader.textEncoding.GetString(part, index, 11).Replace("\0", string.Empty);
                        currentField.FieldType = part[index + 0x0b];
                        currentField.FieldDataAddress = BitConverter.ToUInt32(part, index + 0x0c);
                        currentField.FieldLengthInBytes = part[index + 0x10];
                        currentField.NumberOfDecimalPlaces = part[index + 0x11];
                        currentField.FieldFlags = part[index + 0x12];
                        dbfHeader.fields.Add(currentField);

                        index += 32;

                        // Stops with an error when another descriptor is expected but would not
                        // fit. With a 100-byte buffer and index 96, for example, 96 + 32 = 128
                        // exceeds 100.
                        if (part[index] != DbfHeader.EndOfLineMarker && index + 32 > byteCountOfPart)
                        {
                            dbfHeader.error = new NotSupportedException(DbfHeader.InvalidFormat);
                            break;
                        }
                    }
                }
                else
                {
                    dbfHeader = null;
                }
                
            }
            else
            {
                // An unknown type byte leaves the counts at zero and the field list empty, so
                // callers must check Error.
                dbfHeader.error = new NotSupportedException(DbfHeader.InvalidFormat);
            }

            return dbfHeader;
        }


        /// <summary>
        /// Registers one property per field, using the field name for both name arguments. The
        /// property type comes from the dBASE type letter, with a zero-like default value for that
        /// type.
        /// </summary>
        internal ExtendedPropertySet CreateExtendedPropertySet()
        {
            ExtendedPropertySet properySet = ShapeReaderHelper.CreateExtendedPropertySet();

            foreach (DbfField field in this.Fields)
            {
                switch ((char)field.FieldType)
                {
                    case 'N': // Numeric; characters 0 through 9, positive and negative, decimal point
                        // Numeric fields with decimals, or wider than 18 characters, become
                        // double. Otherwise the width picks the integer type: a 9-digit field
                        // holds at most 999,999,999 and fits int, while widths 10 to 18 go to
                        // long. So N(12,0) becomes long and N(8,2) becomes double.
                        if (field.NumberOfDecimalPlaces > 0 || field.FieldLengthInBytes > 18)
                        {
                            properySet.RegisterProperty(field.FieldName, field.FieldName, typeof(double), 0d);
                        }
                        else
                        {
                            if (field.FieldLengthInBytes < 10)
                            {
                                properySet.RegisterProperty(field.FieldName, field.FieldName, typeof(int), 0);
                            }
                            else
                            {
                                properySet.RegisterProperty(field.FieldName, field.FieldName, typeof(long), 0L);
                            }
                        }

                        break;
                    case 'F': // Floating point (stored as ASCII characters)
                    case 'Y': // Currency
                    case 'B': // Double-precision floating point number
                        properySet.RegisterProperty(field.FieldName, field.FieldName, typeof(double), 0d);
                        break;
                    case 'I': // 32-bit integer
                        properySet.RegisterProperty(field.FieldName, field.FieldName, typeof(int), 0);
                        break;
                    case 'L': // Logical; ? Y y N n T t F f (? when not initialized).
                        properySet.RegisterProperty(field.FieldName, field.FieldName, typeof(bool), false);
                        break;
                    case 'T': // DateTime
                        properySet.RegisterProperty(field.FieldName, field.FieldName, typeof(DateTime), DateTime.MinValue);
                        break;
                    case 'D': // Date; Numbers and no separators stored as YYYYMMDD
                        properySet.RegisterProperty(field.FieldName, field.FieldName, typeof(DateTime), DateTime.MinValue);
                        break;
                    // Any type letter not listed above, including unknown ones, is registered as
                    // text.
                    default: // M, C and E
                        properySet.RegisterProperty(field.FieldName, field.FieldName, typeof(string), string.Empty);
                        break;
                }
            }

            return properySet;
        }
    }
}
