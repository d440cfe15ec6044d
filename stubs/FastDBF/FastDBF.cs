// Stand-in for SocialExplorer FastDBF (dBASE reader/writer) used by FM_Library's
// fmKUSPClass.readFabulaFile: reads dBASE III/IV .dbf files (header, field descriptors, fixed
// length records) and hands out field values as text. The code page comes from the header's
// language driver byte; files that name none are read as cp866 (DOS Cyrillic).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SocialExplorer.IO.FastDBF
{
    public class DbfColumn
    {
        public string Name;
        public char ColumnType;
        public int Length;
        public int DecimalCount;
        /// <summary>
        /// Offset of the field inside a record, after the deletion flag byte.
        /// </summary>
        public int DataAddress;
    }

    public class DbfHeader
    {
        public int RecordCount;
        public int HeaderLength;
        public int RecordLength;
        public Encoding Encoding;
        public List<DbfColumn> Columns = new List<DbfColumn>();

        internal void Read(BinaryReader r)
        {
            byte[] h = r.ReadBytes(32);
            if (h.Length < 32) throw new InvalidDataException("DBF header too short");
            RecordCount = BitConverter.ToInt32(h, 4);
            HeaderLength = BitConverter.ToUInt16(h, 8);
            RecordLength = BitConverter.ToUInt16(h, 10);
            Encoding = Encoding.GetEncoding(CodePage(h[29]));

            int address = 1;
            while (true)
            {
                byte[] f = r.ReadBytes(32);
                if (f.Length == 0 || f[0] == 0x0D) break;
                if (f.Length < 32) throw new InvalidDataException("DBF field descriptor too short");
                DbfColumn c = new DbfColumn();
                int n = Array.IndexOf(f, (byte)0, 0, 11);
                c.Name = Encoding.ASCII.GetString(f, 0, n < 0 ? 11 : n);
                c.ColumnType = (char)f[11];
                c.Length = f[16];
                c.DecimalCount = f[17];
                if (c.ColumnType == 'C') c.Length += f[17] << 8;   // long character fields
                c.DataAddress = address;
                address += c.Length;
                Columns.Add(c);
            }
        }

        private static int CodePage(byte ldid)
        {
            switch (ldid)
            {
                case 0x01: return 437;
                case 0x02: return 850;
                case 0x03: return 1252;
                case 0x57: return 1252;
                case 0x64: return 852;
                case 0x65: return 866;
                case 0x26: return 866;
                case 0xC8: return 1250;
                case 0xC9: return 1251;
                default: return 866;
            }
        }
    }

    public class DbfRecord
    {
        private readonly DbfHeader header;
        internal readonly byte[] Data;

        public DbfRecord(DbfHeader header)
        {
            this.header = header;
            Data = new byte[header.RecordLength];
        }

        /// <summary>

        public DbfColumn Column(int index)
        {
            return header.Columns[index];
        }

        /// <summary>
        /// The field's text as stored (space padded), decoded with the file's code page.
        /// </summary>
        public string getColumnValue(DbfColumn column)
        {
            return header.Encoding.GetString(Data, column.DataAddress, column.Length);
        }
    }

    public class DbfFile
    {
        private FileStream stream;
        private BinaryReader reader;
        public DbfHeader Header = new DbfHeader();

        public void Open(string path, FileMode mode)
        {
            stream = new FileStream(path, mode, FileAccess.Read, FileShare.Read);
            reader = new BinaryReader(stream);
            Header = new DbfHeader();
            Header.Read(reader);
        }

        /// <summary>
        /// Reads record number index (from 0) into record; false when there is no such record.
        /// </summary>
        public bool Read(int index, DbfRecord record)
        {
            if (index < 0 || index >= Header.RecordCount) return false;
            long pos = Header.HeaderLength + (long)index * Header.RecordLength;
            if (pos + Header.RecordLength > stream.Length) return false;
            stream.Position = pos;
            int got = 0;
            while (got < record.Data.Length)
            {
                int r = stream.Read(record.Data, got, record.Data.Length - got);
                if (r <= 0) return false;
                got += r;
            }
            return true;
        }

        public void Close()
        {
            if (reader != null) reader.Close();
            reader = null;
            stream = null;
        }
    }
}
