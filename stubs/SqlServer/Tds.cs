// Stand-in for Microsoft SQL Server, used to run the project here: reading and writing the TDS 7.4
// tokens and data types that System.Data.SqlClient uses.
using System.Data.SqlTypes;
using System.Globalization;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>Reads a request message (little-endian).</summary>
    internal sealed class TdsReader
    {
        private readonly byte[] buf;
        public int Pos;
        public TdsReader(byte[] buf) { this.buf = buf; }
        public bool AtEnd => Pos >= buf.Length;
        public byte Peek => buf[Pos];
        public byte U8() => buf[Pos++];
        public ushort U16() { Pos += 2; return BitConverter.ToUInt16(buf, Pos - 2); }
        public uint U32() { Pos += 4; return BitConverter.ToUInt32(buf, Pos - 4); }
        public ulong U64() { Pos += 8; return BitConverter.ToUInt64(buf, Pos - 8); }
        public byte[] Bytes(int n) { Pos += n; return buf.AsSpan(Pos - n, n).ToArray(); }
        public string Unicode(int bytes) { Pos += bytes; return Encoding.Unicode.GetString(buf, Pos - bytes, bytes); }
        public string BVarChar() => Unicode(U8() * 2);
        public string Rest() => Unicode(buf.Length - Pos);
        /// <summary>ALL_HEADERS: a total length that counts itself.</summary>
        public void SkipAllHeaders() { int total = (int)U32(); Pos += total - 4; }

        private ulong UIntN(int n) { ulong v = 0; for (int i = 0; i < n; i++) v |= (ulong)U8() << (8 * i); return v; }

        /// <summary>TYPE_INFO then value of an RPC parameter: null, long, bool, double, decimal, DateTime or string.</summary>
        public object TypedValue()
        {
            byte type = U8();
            int len;
            switch (type)
            {
                case 0x26: // INTN
                    U8(); len = U8();
                    return len switch { 0 => null, 1 => (long)U8(), 2 => (long)(short)U16(), 4 => (long)(int)U32(), _ => (object)(long)U64() };
                case 0x68: // BITN
                    U8(); len = U8();
                    return len == 0 ? null : U8() != 0;
                case 0x6D: // FLTN
                    U8(); len = U8();
                    return len switch { 0 => null, 4 => (double)BitConverter.Int32BitsToSingle((int)U32()), _ => (object)BitConverter.Int64BitsToDouble((long)U64()) };
                case 0x6A: case 0x6C: // DECIMALN, NUMERICN
                {
                    U8(); U8(); byte scale = U8(); len = U8();
                    if (len == 0) return null;
                    bool positive = U8() == 1;
                    var mantissa = new BigInteger(Bytes(len - 1), isUnsigned: true);
                    decimal d = (decimal)mantissa / (decimal)BigInteger.Pow(10, scale);
                    return positive ? d : -d;
                }
                case 0x6F: // DATETIMN
                    U8(); len = U8();
                    if (len == 0) return null;
                    if (len == 4) { ushort days = U16(); return new DateTime(1900, 1, 1).AddDays(days).AddMinutes(U16()); }
                    int d8 = (int)U32();
                    return new DateTime(1900, 1, 1).AddDays(d8).AddTicks((long)Math.Round(U32() * (TimeSpan.TicksPerSecond / 300.0)));
                case 0x28: // DATEN
                    len = U8();
                    return len == 0 ? null : new DateTime(1, 1, 1).AddDays(UIntN(3));
                case 0x2A: // DATETIME2N
                {
                    byte scale = U8(); len = U8();
                    if (len == 0) return null;
                    ulong time = UIntN(len - 3);
                    return new DateTime(1, 1, 1).AddDays(UIntN(3)).AddTicks((long)time * (long)Math.Pow(10, 7 - scale));
                }
                case 0xE7: case 0xEF: // NVARCHAR, NCHAR
                {
                    ushort max = U16(); Bytes(5);
                    if (max != 0xFFFF) { len = U16(); return len == 0xFFFF ? null : Unicode(len); }
                    ulong total = U64();  // PLP: chunks up to a zero length
                    if (total == ulong.MaxValue) return null;
                    var sb = new StringBuilder();
                    for (uint chunk; (chunk = U32()) != 0;) sb.Append(Unicode((int)chunk));
                    return sb.ToString();
                }
                default:
                    throw new SqlError(8016, $"The stand-in does not take parameters of TDS type 0x{type:X2}.");
            }
        }
    }

    /// <summary>Builds a response message of tokens (little-endian).</summary>
    internal sealed class TdsWriter
    {
        // Latin1_General_CI_AS (LCID 0x0409, ignore case/kana/width), sort id 52: code page 1252 for non-Unicode text.
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private readonly MemoryStream ms = new MemoryStream();

        public byte[] ToArray() => ms.ToArray();
        public void U8(byte v) => ms.WriteByte(v);
        public void U16(int v) { U8((byte)v); U8((byte)(v >> 8)); }
        public void U32(long v) { U16((int)v); U16((int)(v >> 16)); }
        public void U64(long v) { U32(v); U32(v >> 32); }
        public void Bytes(byte[] b) => ms.Write(b, 0, b.Length);
        public void BVarChar(string s) { U8((byte)s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

        public void Done(byte token, int status, int curCmd, long count) { U8(token); U16(status); U16(curCmd); U64(count); }

        public void Error(int number, string message)
        {
            byte[] msg = Encoding.Unicode.GetBytes(message), server = Encoding.Unicode.GetBytes("STANDIN");
            U8(0xAA); U16(4 + 1 + 1 + 2 + msg.Length + 1 + server.Length + 1 + 4);
            U32(number); U8(1); U8(16);
            U16(message.Length); Bytes(msg);
            U8(7); Bytes(server);
            U8(0);   // procedure name
            U32(1);  // line
        }

        public void EnvChange(byte type, byte[] newValue, byte[] oldValue)
        {
            U8(0xE3); U16(3 + newValue.Length + oldValue.Length); U8(type);
            U8((byte)newValue.Length); Bytes(newValue); U8((byte)oldValue.Length); Bytes(oldValue);
        }

        public void EnvChange(byte type, string newValue, string oldValue)
        {
            U8(0xE3); U16(3 + 2 * (newValue.Length + oldValue.Length)); U8(type);
            BVarChar(newValue); BVarChar(oldValue);
        }

        public void Login(string database, int packetSize)
        {
            EnvChange(1, database, "master");
            EnvChange(7, Collation, Array.Empty<byte>());
            const string prog = "Microsoft SQL Server";
            U8(0xAD); U16(1 + 4 + 1 + 2 * prog.Length + 4);
            U8(1);                              // interface: T-SQL
            Bytes(new byte[] { 0x74, 0, 0, 4 }); // TDS 7.4, high byte first
            BVarChar(prog);
            Bytes(new byte[] { 16, 0, 0x0F, 0xA0 }); // 16.0.4000
            EnvChange(4, packetSize.ToString(CultureInfo.InvariantCulture), "4096");
            Done(0xFD, 0, 0, 0);
        }

        // ---- result sets ----
        private enum Kind { Int4, Int8, Float, Bit, Decimal, DateTime, NVarChar, NVarCharMax }

        private static readonly string[] DateFormats = { Database.DateFormat, "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyy-MM-dd HH:mm" };

        /// <summary>Column type from the SQLite declared type, or from the values of an expression column.</summary>
        private static (Kind, byte, byte) ColumnType(string decl, List<object[]> rows, int c)
        {
            if (decl != null)
            {
                string t = decl.ToUpperInvariant(), b = t.Split('(')[0].Trim();
                if (t.Contains("DATE") || t.Contains("TIME")) return (Kind.DateTime, 0, 0);
                if (b is "DECIMAL" or "NUMERIC" or "MONEY")
                {
                    var n = System.Text.RegularExpressions.Regex.Matches(t, @"\d+");
                    byte p = n.Count > 0 ? byte.Parse(n[0].Value) : (byte)18, s = n.Count > 1 ? byte.Parse(n[1].Value) : (byte)(b == "MONEY" ? 4 : 0);
                    return (Kind.Decimal, Math.Clamp(p, (byte)1, (byte)38), s);
                }
                if (b == "BIGINT") return (Kind.Int8, 0, 0);
                if (b.Contains("INT")) return (Kind.Int4, 0, 0);
                if (b is "FLOAT" or "REAL" or "DOUBLE") return (Kind.Float, 0, 0);
                if (b == "BIT") return (Kind.Bit, 0, 0);
            }
            else
            {
                var values = rows.Select(r => r[c]).Where(v => v != null).ToList();
                if (values.Count > 0 && values.All(v => v is long))
                    return (values.All(v => (long)v is >= int.MinValue and <= int.MaxValue) ? Kind.Int4 : Kind.Int8, 0, 0);
                if (values.Count > 0 && values.All(v => v is long or double)) return (Kind.Float, 0, 0);
            }
            bool max = rows.Any(r => r[c] != null && Str(r[c]).Length > 4000);
            return (max ? Kind.NVarCharMax : Kind.NVarChar, 0, 0);
        }

        /// <summary>
        /// A byte[] value is sent as hex text such as 0x0A1B in a string column, where SQL Server
        /// would send VARBINARY.
        /// </summary>
        private static string Str(object v) => v is byte[] b ? "0x" + Convert.ToHexString(b) : Convert.ToString(v, CultureInfo.InvariantCulture);

        public void ResultSet(StatementResult r)
        {
            var types = new (Kind kind, byte prec, byte scale)[r.Names.Length];
            U8(0x81); U16(r.Names.Length);
            for (int c = 0; c < types.Length; c++)
            {
                var (kind, prec, scale) = types[c] = ColumnType(r.DeclTypes[c], r.Rows, c);
                U32(0); U16(0x0009);  // user type; flags: nullable, updatable unknown
                switch (kind)
                {
                    case Kind.Int4: U8(0x26); U8(4); break;
                    case Kind.Int8: U8(0x26); U8(8); break;
                    case Kind.Float: U8(0x6D); U8(8); break;
                    case Kind.Bit: U8(0x68); U8(1); break;
                    // SQL Server sizes DECIMALN by precision (5, 9, 13 or 17 bytes); this stub
                    // always sends 17 bytes, whatever the precision.
                    case Kind.Decimal: U8(0x6A); U8(17); U8(prec); U8(scale); break;
                    // Every date or time column, DATE and DATETIME2 included, is sent as 8-byte
                    // DATETIME. The client therefore sees datetime, with times rounded to 1/300
                    // second, where SQL Server would send the column's own type.
                    case Kind.DateTime: U8(0x6F); U8(8); break;
                    // Text is always sent as NVARCHAR, even for columns declared VARCHAR or CHAR,
                    // which SQL Server would send as non-Unicode types with their declared length.
                    case Kind.NVarChar: U8(0xE7); U16(8000); Bytes(Collation); break;
                    case Kind.NVarCharMax: U8(0xE7); U16(0xFFFF); Bytes(Collation); break;
                }
                BVarChar(r.Names[c] ?? "");
            }
            foreach (object[] row in r.Rows)
            {
                U8(0xD1);
                for (int c = 0; c < types.Length; c++) Value(types[c].kind, types[c].scale, row[c]);
            }
        }

        private void Value(Kind kind, byte scale, object v)
        {
            var inv = CultureInfo.InvariantCulture;
            if (kind == Kind.DateTime && v != null && !(v is string s0 && DateTime.TryParseExact(s0, DateFormats, inv, DateTimeStyles.None, out _)))
                v = null;  // not a date: sent as NULL
            if (v == null)
            {
                if (kind == Kind.NVarChar) U16(0xFFFF);
                else if (kind == Kind.NVarCharMax) U64(-1);
                else U8(0);
                return;
            }
            switch (kind)
            {
                case Kind.Int4: U8(4); U32(Convert.ToInt64(v, inv)); break;
                case Kind.Int8: U8(8); U64(Convert.ToInt64(v, inv)); break;
                case Kind.Float: U8(8); U64(BitConverter.DoubleToInt64Bits(Convert.ToDouble(v, inv))); break;
                case Kind.Bit: U8(1); U8(Convert.ToDouble(v, inv) != 0 ? (byte)1 : (byte)0); break;
                case Kind.Decimal:
                {
                    var d = new SqlDecimal(Convert.ToDecimal(v, inv));
                    d = SqlDecimal.AdjustScale(d, scale - d.Scale, true);
                    U8(17); U8(d.IsPositive ? (byte)1 : (byte)0);
                    foreach (int part in d.Data) U32(part);
                    break;
                }
                case Kind.DateTime:
                {
                    var t = DateTime.ParseExact((string)v, DateFormats, inv, DateTimeStyles.None);
                    long ticks = (long)Math.Round(t.TimeOfDay.Ticks / (TimeSpan.TicksPerSecond / 300.0));
                    U8(8); U32((t.Date - new DateTime(1900, 1, 1)).Days); U32(ticks);
                    break;
                }
                case Kind.NVarChar:
                {
                    byte[] b = Encoding.Unicode.GetBytes(Str(v));
                    U16(b.Length); Bytes(b);
                    break;
                }
                case Kind.NVarCharMax:
                {
                    byte[] b = Encoding.Unicode.GetBytes(Str(v));
                    U64(b.Length);
                    if (b.Length > 0) { U32(b.Length); Bytes(b); }
                    U32(0);
                    break;
                }
            }
        }
    }
}
