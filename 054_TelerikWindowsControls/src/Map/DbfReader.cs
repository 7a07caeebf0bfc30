/*
 * Enumerates the records of a DBF stream one at a time, after DbfHeader has parsed the header from
 * the same stream. Each MoveNext reads RecordLength bytes and fills a new ExtendedData through
 * ShapeReaderHelper.ReadDbfRecord. The property set comes from the caller or, when that is null,
 * is built from the header fields. The reader is its own enumerator, so every enumeration shares
 * one stream position.
 */
using System.Collections;
using System.IO;
using System.Text;

namespace Telerik.Windows.Controls.Map
{
    internal class DbfReader : IEnumerable, IEnumerator
    {
        private DbfHeader header;
        private Stream dbfStream;
        private ExtendedData record;
        private ExtendedPropertySet extendedPropertySet;
        private const int EndOfFileMarker = 0x1a;

        public DbfReader(Stream stream, ExtendedPropertySet propertySet, Encoding encoding)
        {
            this.dbfStream = stream;
            this.header = DbfHeader.Create(this.dbfStream, encoding);
            this.extendedPropertySet = propertySet;
            if (this.extendedPropertySet == null)
            {
                this.extendedPropertySet = this.header.CreateExtendedPropertySet();
            }
        }

        public uint Count
        {
            get { return this.header.RecordCount; }
        }

        public object Current
        {
            get { return this.record; }
        }

        public void GetNextRecord()
        {
            this.record = null;
            BinaryReader reader = new BinaryReader(this.dbfStream);
            // 0x1A marks the end of the file and yields a null record. PeekChar also returns -1 at
            // the end of the stream, which likewise yields a null record.
            int nextChar = reader.PeekChar();
            if (nextChar == EndOfFileMarker || nextChar == -1)
            {
                return;
            }

            this.record = new ExtendedData(this.extendedPropertySet);
            // Reads from the current position, which after construction is just past the header's
            // field terminator.
            byte[] recordBytes = reader.ReadBytes(this.header.RecordLength);
            ShapeReaderHelper.ReadDbfRecord(this.record, this.header, recordBytes);
        }

        public bool MoveNext()
        {
            this.GetNextRecord();
            return !(this.record == null);
        }

        public void Reset()
        {
            // Seeks to the header-declared start of the records so the next MoveNext reads the
            // first record. This needs a seekable stream.
            this.dbfStream.Seek(this.header.RecordsOffset, SeekOrigin.Begin);
        }

        public IEnumerator GetEnumerator()
        {
            return this;
        }
    }
}
