// Stand-in for SQL Server: reading TDS parameter values and writing TDS result sets (MS-TDS
// TYPE_INFO, COLMETADATA and ROW tokens) for the TdsServer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Mono.Data.Sqlite;

namespace SqlServer
{
    internal class TdsWriter
    {
        private readonly MemoryStream m_Data = new MemoryStream();

        public int Length
        {
            get { return (int)m_Data.Length; }
        }

        public void Bytes(params byte[] bytes)
        {
            m_Data.Write(bytes, 0, bytes.Length);
        }

        public void UShort(int value)
        {
            Bytes((byte)value, (byte)(value >> 8));
        }

        public void Int(int value)
        {
            Bytes(BitConverter.GetBytes(value));
        }

        public void BVarChar(string text)
        {
            Bytes((byte)text.Length);
            Bytes(Encoding.Unicode.GetBytes(text));
        }

        /// <summary>
        /// A PLP value (the max types): total length, one chunk, and the zero terminator.
        /// </summary>
        public void Plp(byte[] data)
        {
            Bytes(BitConverter.GetBytes((long)data.Length));
            if (data.Length > 0)
            {
                Int(data.Length);
                Bytes(data);
            }
            Int(0);
        }

        public byte[] ToArray()
        {
            return m_Data.ToArray();
        }
    }

    internal class TdsReader
    {
        private static readonly DateTime BaseDate = new DateTime(1900, 1, 1);
        private readonly byte[] m_Data;
        private int m_Position;

        public TdsReader(byte[] data, int position)
        {
            m_Data = data;
            m_Position = position;
        }

        public bool AtEnd
        {
            get { return m_Position >= m_Data.Length; }
        }

        public byte Byte()
        {
            return m_Data[m_Position++];
        }

        public int UShort()
        {
            return Take(2)[0] | (m_Data[m_Position - 1] << 8);
        }

        public int Int()
        {
            return BitConverter.ToInt32(Take(4), 0);
        }

        public byte[] Take(int count)
        {
            byte[] bytes = new byte[count];
            Array.Copy(m_Data, m_Position, bytes, 0, count);
            m_Position += count;
            return bytes;
        }

        public string Text(int characters)
        {
            return Encoding.Unicode.GetString(Take(2 * characters));
        }

        /// <summary>
        /// One RPC parameter value: its TYPE_INFO followed by the value (DBNull for NULL).
        /// </summary>
        public object TypedValue()
        {
            // Only the types below are read. A parameter of another type, such as nchar, date,
            // datetime2 or money, raises InvalidDataException in this stub, while SQL Server
            // accepts it.
            byte type = Byte();
            int length;
            byte[] b;
            switch (type)
            {
                case 0x26: // INTN
                case 0x68: // BITN
                case 0x6D: // FLTN
                case 0x6F: // DATETIMN
                case 0x24: // GUID
                    Byte();
                    length = Byte();
                    if (length == 0)
                    {
                        return DBNull.Value;
                    }
                    b = Take(length);
                    switch (type)
                    {
                        case 0x26:
                            return length == 1 ? b[0] : length == 2 ? BitConverter.ToInt16(b, 0) : length == 4 ? BitConverter.ToInt32(b, 0) : (object)BitConverter.ToInt64(b, 0);
                        case 0x68:
                            return b[0] != 0;
                        case 0x6D:
                            return length == 4 ? BitConverter.ToSingle(b, 0) : BitConverter.ToDouble(b, 0);
                        case 0x24:
                            return new Guid(b);
                        default:
                            return length == 4
                                ? BaseDate.AddDays(BitConverter.ToUInt16(b, 0)).AddMinutes(BitConverter.ToUInt16(b, 2))
                                : BaseDate.AddDays(BitConverter.ToInt32(b, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(b, 4) * 10 / 3.0));
                    }
                case 0x6A: // DECIMALN
                case 0x6C: // NUMERICN
                    Byte();
                    Byte();
                    byte scale = Byte();
                    length = Byte();
                    if (length == 0)
                    {
                        return DBNull.Value;
                    }
                    bool negative = Byte() == 0;
                    b = new byte[16];
                    Array.Copy(Take(length - 1), b, length - 1);
                    return new decimal(BitConverter.ToInt32(b, 0), BitConverter.ToInt32(b, 4), BitConverter.ToInt32(b, 8), negative, scale);
                case 0xE7: // NVARCHAR
                case 0xA7: // BIGVARCHR
                case 0xA5: // BIGVARBIN
                    int maxLength = UShort();
                    if (type != 0xA5)
                    {
                        Take(5);
                    }
                    if (maxLength == 0xFFFF)
                    {
                        return Decode(type, Plp());
                    }
                    length = UShort();
                    return Decode(type, length == 0xFFFF ? null : Take(length));
                case 0x63: // NTEXT
                case 0x23: // TEXT
                case 0x22: // IMAGE
                    Int();
                    if (type != 0x22)
                    {
                        Take(5);
                    }
                    length = Int();
                    return Decode(type, length == -1 ? null : Take(length));
                default:
                    throw new InvalidDataException("Parameter type 0x" + type.ToString("X2") + " is not supported by the stand-in.");
            }
        }

        private byte[] Plp()
        {
            if (BitConverter.ToUInt64(Take(8), 0) == ulong.MaxValue)
            {
                return null;
            }
            MemoryStream data = new MemoryStream();
            for (int chunk = Int(); chunk != 0; chunk = Int())
            {
                data.Write(Take(chunk), 0, chunk);
            }
            return data.ToArray();
        }

        private static object Decode(byte type, byte[] data)
        {
            if (data == null)
            {
                return DBNull.Value;
            }
            if (type == 0xE7 || type == 0x63)
            {
                return Encoding.Unicode.GetString(data);
            }
            if (type == 0xA7 || type == 0x23)
            {
                return Encoding.GetEncoding(1252).GetString(data);
            }
            return data;
        }
    }

    /// <summary>
    /// Writes a SQLite result as COLMETADATA and ROW tokens. The rows are read first, so each
    /// column's SQL Server type can follow its values: SQLite gives every integer as a 64-bit
    /// value, and COUNT(*) must come back as int as it does from SQL Server.
    /// </summary>
    internal static class ResultSet
    {
        private const byte IntN = 0x26, BitN = 0x68, FloatN = 0x6D, DateTimeN = 0x6F, Guid = 0x24,
            NVarChar = 0xE7, VarBinary = 0xA5;
        /// <summary>
        /// Every nvarchar column and the login report this one fixed collation, where SQL Server
        /// reports each column's own collation.
        /// </summary>
        internal static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private static readonly DateTime BaseDate = new DateTime(1900, 1, 1);

        public static int Write(TdsWriter w, SqliteDataReader reader)
        {
            int columns = reader.FieldCount;
            List<object[]> rows = new List<object[]>();
            while (reader.Read())
            {
                object[] values = new object[columns];
                reader.GetValues(values);
                rows.Add(values);
            }

            byte[] types = new byte[columns];
            byte[] lengths = new byte[columns];
            w.Bytes(0x81);
            w.UShort(columns);
            for (int i = 0; i < columns; i++)
            {
                ColumnType(rows, i, reader.GetDataTypeName(i) ?? "", out types[i], out lengths[i]);
                w.Int(0);
                w.UShort(0x0001);
                w.Bytes(types[i]);
                if (types[i] == NVarChar || types[i] == VarBinary)
                {
                    w.UShort(0xFFFF);
                }
                else
                {
                    w.Bytes(lengths[i]);
                }
                if (types[i] == NVarChar)
                {
                    w.Bytes(Collation);
                }
                w.BVarChar(reader.GetName(i));
            }

            foreach (object[] row in rows)
            {
                w.Bytes(0xD1);
                for (int i = 0; i < columns; i++)
                {
                    WriteValue(w, types[i], lengths[i], row[i]);
                }
            }
            return rows.Count;
        }

        /// <summary>
        /// Column types come from the values read or from SQLite's declared type, not from a table
        /// definition as in SQL Server. Decimal values go out as float, dates and times as
        /// datetime, and text and binary as nvarchar(max) and varbinary(max), whatever length was
        /// declared.
        /// </summary>
        private static void ColumnType(List<object[]> rows, int column, string declared, out byte type, out byte length)
        {
            object sample = null;
            bool isBig = declared.ToUpperInvariant().Contains("BIGINT");
            foreach (object[] row in rows)
            {
                object value = row[column];
                if (value is long && ((long)value > int.MaxValue || (long)value < int.MinValue))
                {
                    isBig = true;
                }
                sample = sample ?? (value is DBNull ? null : value);
            }
            if (sample == null)
            {
                sample = SampleOf(declared.ToUpperInvariant());
            }

            length = 8;
            if (sample is bool) { type = BitN; length = 1; }
            else if (sample is byte) { type = IntN; length = 1; }
            else if (sample is short) { type = IntN; length = 2; }
            else if (sample is int || sample is long) { type = IntN; length = (byte)(isBig ? 8 : 4); }
            else if (sample is float || sample is double || sample is decimal) { type = FloatN; }
            else if (sample is DateTime) { type = DateTimeN; }
            else if (sample is System.Guid) { type = Guid; length = 16; }
            else if (sample is byte[]) { type = VarBinary; }
            else { type = NVarChar; }
        }

        /// <summary>
        /// For a column of NULLs only, a value of the type its declared type names.
        /// </summary>
        private static object SampleOf(string declared)
        {
            if (declared.Contains("BIT")) return false;
            if (declared.Contains("INT")) return 0;
            if (declared.Contains("DATE") || declared.Contains("TIME")) return DateTime.MinValue;
            if (declared.Contains("REAL") || declared.Contains("FLOA") || declared.Contains("DOUB")) return 0.0;
            if (declared.Contains("BLOB") || declared.Contains("BINARY") || declared.Contains("IMAGE")) return new byte[0];
            return "";
        }

        private static void WriteValue(TdsWriter w, byte type, byte length, object value)
        {
            if (value is DBNull)
            {
                if (type == NVarChar || type == VarBinary)
                {
                    w.Bytes(BitConverter.GetBytes(ulong.MaxValue));
                }
                else
                {
                    w.Bytes(0);
                }
                return;
            }
            CultureInfo invariant = CultureInfo.InvariantCulture;
            switch (type)
            {
                case NVarChar:
                    w.Plp(Encoding.Unicode.GetBytes(Convert.ToString(value, invariant)));
                    return;
                case VarBinary:
                    w.Plp(value as byte[] ?? Encoding.UTF8.GetBytes(Convert.ToString(value, invariant)));
                    return;
            }
            w.Bytes(length);
            switch (type)
            {
                case BitN:
                    w.Bytes((byte)(Convert.ToBoolean(value, invariant) ? 1 : 0));
                    break;
                case IntN:
                    long number = Convert.ToInt64(value, invariant);
                    byte[] bytes = BitConverter.GetBytes(number);
                    Array.Resize(ref bytes, length);
                    w.Bytes(bytes);
                    break;
                case FloatN:
                    w.Bytes(BitConverter.GetBytes(Convert.ToDouble(value, invariant)));
                    break;
                case DateTimeN:
                    DateTime date = Convert.ToDateTime(value, invariant);
                    w.Int((date.Date - BaseDate).Days);
                    w.Int((int)Math.Round(date.TimeOfDay.TotalMilliseconds * 0.3));
                    break;
                case Guid:
                    w.Bytes((value is System.Guid ? (System.Guid)value : new System.Guid(value.ToString())).ToByteArray());
                    break;
            }
        }
    }
}
