// Stand-in for Microsoft SQL Server that hands the work to PostgreSQL.
// This file: the TDS wire format (tokens the server writes, values it reads) as used by the managed
// System.Data.SqlClient of Mono 6.8 (TDS 7.4).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn
{
    static class TdsConst
    {
        // packet types
        public const byte SqlBatch = 0x01, Rpc = 0x03, Reply = 0x04, Attention = 0x06, TransMgr = 0x0E, Login7 = 0x10, PreLogin = 0x12;
        // tokens
        public const byte ColMetadata = 0x81, Row = 0xD1, Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF, Error = 0xAA, Info = 0xAB,
            EnvChange = 0xE3, LoginAck = 0xAD, ReturnStatus = 0x79, ReturnValue = 0xAC, TabName = 0xA4, ColInfo = 0xA5;
        // DONE status bits
        public const ushort DoneFinal = 0x00, DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttn = 0x20;
        // DONE curcmd values
        public const ushort CmdSelect = 0xC1, CmdInsert = 0xC3, CmdDelete = 0xC4, CmdUpdate = 0xC5;
        // type bytes
        public const byte NULLTYPE = 0x1F, INT1 = 0x30, BIT = 0x32, INT2 = 0x34, INT4 = 0x38, INT8 = 0x7F, DATETIM4 = 0x3A, FLT4 = 0x3B,
            MONEY = 0x3C, DATETIME = 0x3D, FLT8 = 0x3E, MONEY4 = 0x7A, GUID = 0x24, INTN = 0x26, BITN = 0x68, FLTN = 0x6D, MONEYN = 0x6E,
            DATETIMN = 0x6F, DECIMALN = 0x6A, NUMERICN = 0x6C, DECIMAL = 0x37, NUMERIC = 0x3F, DATEN = 0x28, TIMEN = 0x29, DATETIME2N = 0x2A,
            DATETIMEOFFSETN = 0x2B, BIGVARBIN = 0xA5, BIGVARCHR = 0xA7, BIGBINARY = 0xAD, BIGCHAR = 0xAF, NVARCHAR = 0xE7, NCHAR = 0xEF,
            TEXT = 0x23, NTEXT = 0x63, IMAGE = 0x22, XML = 0xF1, VARBINARY = 0x25, VARCHAR = 0x27, BINARY = 0x2D, CHAR = 0x2F;

        // SQL_Latin1_General_CP1_CI_AS (code page 1252)
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        public static readonly DateTime Epoch1900 = new DateTime(1900, 1, 1);
    }

    /// <summary>What a column or parameter looks like on the wire.</summary>
    sealed class TdsType
    {
        public byte Type;          // TDS type byte
        public int MaxLen;         // byte length for the *N and var types; 0xFFFF = MAX (PLP)
        public byte Precision, Scale;
        public byte[] Collation;   // char types
        public bool IsPlp => (Type == TdsConst.NVARCHAR || Type == TdsConst.BIGVARBIN || Type == TdsConst.BIGVARCHR || Type == TdsConst.NCHAR
                               || Type == TdsConst.BIGCHAR || Type == TdsConst.BIGBINARY) && MaxLen == 0xFFFF;

        public static TdsType Int(int len) => new TdsType { Type = TdsConst.INTN, MaxLen = len };
        public static TdsType Bit() => new TdsType { Type = TdsConst.BITN, MaxLen = 1 };
        public static TdsType Float(int len) => new TdsType { Type = TdsConst.FLTN, MaxLen = len };
        public static TdsType Decimal(byte p, byte s) => new TdsType { Type = TdsConst.DECIMALN, MaxLen = 17, Precision = p, Scale = s };
        public static TdsType DateTime2() => new TdsType { Type = TdsConst.DATETIME2N, Scale = 7 };
        public static TdsType Date() => new TdsType { Type = TdsConst.DATEN };
        public static TdsType Time() => new TdsType { Type = TdsConst.TIMEN, Scale = 7 };
        public static TdsType Guid() => new TdsType { Type = TdsConst.GUID, MaxLen = 16 };
        public static TdsType NVarChar(int chars) => new TdsType { Type = TdsConst.NVARCHAR, MaxLen = chars <= 0 || chars > 4000 ? 0xFFFF : chars * 2, Collation = TdsConst.Collation };
        public static TdsType VarBinary(int len) => new TdsType { Type = TdsConst.BIGVARBIN, MaxLen = len <= 0 || len > 8000 ? 0xFFFF : len };

        /// <summary>
        /// The form a NOT NULL column takes in COLMETADATA: the managed client reads the values of a
        /// non-nullable column in the fixed-length type (INT4 rather than INTN …).
        /// </summary>
        public TdsType FixedForm()
        {
            switch (Type)
            {
                case TdsConst.INTN: return new TdsType { Type = MaxLen == 1 ? TdsConst.INT1 : MaxLen == 2 ? TdsConst.INT2 : MaxLen == 8 ? TdsConst.INT8 : TdsConst.INT4, MaxLen = MaxLen };
                case TdsConst.BITN: return new TdsType { Type = TdsConst.BIT, MaxLen = 1 };
                case TdsConst.FLTN: return new TdsType { Type = MaxLen == 4 ? TdsConst.FLT4 : TdsConst.FLT8, MaxLen = MaxLen };
                case TdsConst.MONEYN: return new TdsType { Type = MaxLen == 4 ? TdsConst.MONEY4 : TdsConst.MONEY, MaxLen = MaxLen };
                case TdsConst.DATETIMN: return new TdsType { Type = MaxLen == 4 ? TdsConst.DATETIM4 : TdsConst.DATETIME, MaxLen = MaxLen };
                default: return this;
            }
        }

        public bool IsFixed => Type == TdsConst.INT1 || Type == TdsConst.INT2 || Type == TdsConst.INT4 || Type == TdsConst.INT8 || Type == TdsConst.BIT
                               || Type == TdsConst.FLT4 || Type == TdsConst.FLT8 || Type == TdsConst.MONEY || Type == TdsConst.MONEY4
                               || Type == TdsConst.DATETIME || Type == TdsConst.DATETIM4;

        public string SqlName
        {
            get
            {
                switch (Type)
                {
                    case TdsConst.INTN: return MaxLen == 1 ? "tinyint" : MaxLen == 2 ? "smallint" : MaxLen == 8 ? "bigint" : "int";
                    case TdsConst.BITN: return "bit";
                    case TdsConst.FLTN: return MaxLen == 4 ? "real" : "float";
                    case TdsConst.DECIMALN: case TdsConst.NUMERICN: return $"decimal({Precision},{Scale})";
                    case TdsConst.DATETIMN: return "datetime";
                    case TdsConst.DATETIME2N: return "datetime2";
                    case TdsConst.DATEN: return "date";
                    case TdsConst.TIMEN: return "time";
                    case TdsConst.GUID: return "uniqueidentifier";
                    case TdsConst.MONEYN: return "money";
                    case TdsConst.BIGVARBIN: case TdsConst.BIGBINARY: return "varbinary";
                    default: return "nvarchar";
                }
            }
        }
    }

    /// <summary>Builds the token stream of one server reply.</summary>
    sealed class TdsWriter
    {
        readonly MemoryStream ms = new MemoryStream();
        public static readonly Encoding Cp1252;
        static TdsWriter()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            Cp1252 = Encoding.GetEncoding(1252);
        }

        public byte[] ToArray() => ms.ToArray();
        public long Length => ms.Length;

        public void U8(int v) => ms.WriteByte((byte)v);
        public void U16(int v) { ms.WriteByte((byte)v); ms.WriteByte((byte)(v >> 8)); }
        public void U32(uint v) { for (int i = 0; i < 4; i++) ms.WriteByte((byte)(v >> (8 * i))); }
        public void I32(int v) => U32((uint)v);
        public void U64(ulong v) { for (int i = 0; i < 8; i++) ms.WriteByte((byte)(v >> (8 * i))); }
        public void Bytes(byte[] b) => ms.Write(b, 0, b.Length);
        public void Ucs2(string s) { var b = Encoding.Unicode.GetBytes(s ?? ""); ms.Write(b, 0, b.Length); }
        public void BVarChar(string s) { s ??= ""; if (s.Length > 255) s = s.Substring(0, 255); U8(s.Length); Ucs2(s); }
        public void UsVarChar(string s) { s ??= ""; if (s.Length > 32000) s = s.Substring(0, 32000); U16(s.Length); Ucs2(s); }

        // ---------------------------------------------------------------- tokens
        public void EnvChangeString(byte type, string newValue, string oldValue)
        {
            U8(TdsConst.EnvChange);
            U16(1 + 1 + 2 * newValue.Length + 1 + 2 * oldValue.Length);
            U8(type); BVarChar(newValue); BVarChar(oldValue);
        }

        public void EnvChangeBinary(byte type, byte[] newValue, byte[] oldValue)
        {
            U8(TdsConst.EnvChange);
            U16(1 + 1 + newValue.Length + 1 + oldValue.Length);
            U8(type); U8(newValue.Length); Bytes(newValue); U8(oldValue.Length); Bytes(oldValue);
        }

        public void LoginAck(string progName, byte major, byte minor, ushort build)
        {
            U8(TdsConst.LoginAck);
            U16(1 + 4 + 1 + 2 * progName.Length + 4);
            U8(1);                       // SQL_TSQL
            U8(0x74); U8(0x00); U8(0x00); U8(0x04);  // TDS 7.4, high byte first
            BVarChar(progName);
            U8(major); U8(minor); U8(build >> 8); U8(build & 0xFF);
        }

        public void Done(byte token, ushort status, ushort curCmd, long count)
        {
            U8(token); U16(status); U16(curCmd); U64((ulong)Math.Max(0, count));
        }

        public void Message(bool error, int number, byte state, byte cls, string msg, string server, string proc, int line)
        {
            msg ??= ""; if (msg.Length > 4000) msg = msg.Substring(0, 4000);
            U8(error ? TdsConst.Error : TdsConst.Info);
            U16(4 + 1 + 1 + 2 + 2 * msg.Length + 1 + 2 * server.Length + 1 + 2 * proc.Length + 4);
            I32(number); U8(state); U8(cls); UsVarChar(msg); BVarChar(server); BVarChar(proc); I32(line);
        }

        public void ReturnStatus(int v) { U8(TdsConst.ReturnStatus); I32(v); }

        public void TypeInfo(TdsType t)
        {
            U8(t.Type);
            if (t.IsFixed) return;
            switch (t.Type)
            {
                case TdsConst.INTN: case TdsConst.BITN: case TdsConst.FLTN: case TdsConst.GUID: case TdsConst.MONEYN: case TdsConst.DATETIMN:
                    U8(t.MaxLen); break;
                case TdsConst.DECIMALN: case TdsConst.NUMERICN:
                    // Decimals always go out with length 17 (sign byte plus 16 magnitude bytes),
                    // whatever the precision. SQL Server sizes them by precision as 5, 9, 13 or 17
                    // bytes; the managed client reads the length from this byte.
                    U8(17); U8(t.Precision); U8(t.Scale); break;
                case TdsConst.DATEN: break;
                case TdsConst.TIMEN: case TdsConst.DATETIME2N: case TdsConst.DATETIMEOFFSETN: U8(t.Scale); break;
                case TdsConst.NVARCHAR: case TdsConst.NCHAR: case TdsConst.BIGVARCHR: case TdsConst.BIGCHAR:
                    // A char type without its own collation gets the one fixed Latin1
                    // code-page-1252 collation. SQL Server sends the collation of the actual
                    // column or database.
                    U16(t.MaxLen); Bytes(t.Collation ?? TdsConst.Collation); break;
                case TdsConst.BIGVARBIN: case TdsConst.BIGBINARY:
                    U16(t.MaxLen); break;
                default: throw new NotSupportedException("type " + t.Type);
            }
        }

        public sealed class Col
        {
            public string Name;
            public TdsType Type;
            public bool Nullable = true, Identity, Updatable, IsKey, IsExpression;
            public int TableIndex;          // 1-based into the TABNAME list, 0 = none
            public string BaseColumn;       // real column name when it differs
        }

        public void ColMetadata(IList<Col> cols)
        {
            U8(TdsConst.ColMetadata);
            U16(cols.Count);
            foreach (var c in cols)
            {
                U32(0);   // user type
                // updatability "unknown" (2), as SQL Server sends outside browse mode: the managed client masks the
                // flags with 0x0B, so only this value reads as writable; COLINFO marks expressions read-only
                int flags = (c.Nullable ? 0x01 : 0) | (c.Identity ? 0x10 : 0) | 0x08;
                U16(flags);
                TypeInfo(c.Type);
                BVarChar(c.Name);
            }
        }

        /// <summary>Browse-mode key information (SET NO_BROWSETABLE ON), read by SqlCommandBuilder.</summary>
        public void TabNameColInfo(IList<string[]> tables, IList<Col> cols)
        {
            var tw = new TdsWriter();
            foreach (var parts in tables)
            {
                tw.U8(parts.Length);
                foreach (var p in parts) tw.UsVarChar(p);
            }
            var tb = tw.ToArray();
            U8(TdsConst.TabName); U16(tb.Length); Bytes(tb);

            var cw = new TdsWriter();
            for (int i = 0; i < cols.Count; i++)
            {
                var c = cols[i];
                cw.U8(i + 1);
                cw.U8(c.TableIndex);
                int status = (c.TableIndex == 0 ? 0x04 : 0) | (c.IsKey ? 0x08 : 0) | (c.BaseColumn != null ? 0x20 : 0);
                cw.U8(status);
                if (c.BaseColumn != null) cw.BVarChar(c.BaseColumn);
            }
            var cb = cw.ToArray();
            U8(TdsConst.ColInfo); U16(cb.Length); Bytes(cb);
        }

        public void Row(IList<Col> cols, object[] values)
        {
            U8(TdsConst.Row);
            for (int i = 0; i < cols.Count; i++) Value(cols[i].Type, values[i]);
        }

        public void ReturnValue(int ordinal, string name, TdsType t, object value)
        {
            U8(TdsConst.ReturnValue);
            U16(ordinal);
            BVarChar(name);
            U8(0x01);     // output parameter
            U32(0);       // user type
            U16(0x01);    // flags: nullable
            TypeInfo(t);
            Value(t, value);
        }

        // ---------------------------------------------------------------- values
        public void Value(TdsType t, object v)
        {
            bool isNull = v == null || v is DBNull;
            if (t.IsFixed)
            {
                // NOT NULL column: the value without its length byte
                var tmp = new TdsWriter();
                var n = new TdsType { Type = t.Type switch
                {
                    TdsConst.INT1 or TdsConst.INT2 or TdsConst.INT4 or TdsConst.INT8 => TdsConst.INTN,
                    TdsConst.BIT => TdsConst.BITN, TdsConst.FLT4 or TdsConst.FLT8 => TdsConst.FLTN,
                    TdsConst.MONEY or TdsConst.MONEY4 => TdsConst.MONEYN, _ => TdsConst.DATETIMN,
                }, MaxLen = t.MaxLen };
                tmp.Value(n, isNull ? 0 : v);
                var b = tmp.ToArray();
                ms.Write(b, 1, b.Length - 1);
                return;
            }
            switch (t.Type)
            {
                case TdsConst.INTN:
                    if (isNull) { U8(0); return; }
                    {
                        long l = Convert.ToInt64(v is bool bb ? (bb ? 1 : 0) : v, CultureInfo.InvariantCulture);
                        U8(t.MaxLen);
                        if (t.MaxLen == 1) U8((byte)l); else if (t.MaxLen == 2) U16((ushort)(short)l); else if (t.MaxLen == 4) I32((int)l); else U64((ulong)l);
                    }
                    return;
                case TdsConst.BITN:
                    if (isNull) { U8(0); return; }
                    U8(1); U8(ToBool(v) ? 1 : 0); return;
                case TdsConst.FLTN:
                    if (isNull) { U8(0); return; }
                    {
                        double d = Convert.ToDouble(v, CultureInfo.InvariantCulture);
                        if (t.MaxLen == 4) { U8(4); Bytes(BitConverter.GetBytes((float)d)); }
                        else { U8(8); Bytes(BitConverter.GetBytes(d)); }
                    }
                    return;
                case TdsConst.MONEYN:
                    if (isNull) { U8(0); return; }
                    {
                        long m = (long)decimal.Round(Convert.ToDecimal(v, CultureInfo.InvariantCulture) * 10000m);
                        if (t.MaxLen == 4) { U8(4); I32((int)m); }
                        else { U8(8); I32((int)(m >> 32)); U32((uint)m); }
                    }
                    return;
                case TdsConst.DECIMALN: case TdsConst.NUMERICN:
                    if (isNull) { U8(0); return; }
                    {
                        decimal d = Convert.ToDecimal(v, CultureInfo.InvariantCulture);
                        string s = Math.Round(d, Math.Min((int)t.Scale, 28), MidpointRounding.AwayFromZero).ToString("F" + t.Scale, CultureInfo.InvariantCulture);
                        bool neg = s.StartsWith("-");
                        var mag = BigInteger.Parse(s.Replace("-", "").Replace(".", ""), CultureInfo.InvariantCulture);
                        var bytes = mag.ToByteArray();   // little-endian, may carry a sign byte
                        U8(17); U8(neg ? 0 : 1);
                        for (int i = 0; i < 16; i++) U8(i < bytes.Length ? bytes[i] : 0);
                    }
                    return;
                case TdsConst.DATETIMN:
                    if (isNull) { U8(0); return; }
                    {
                        var dt = ToDateTime(v);
                        if (t.MaxLen == 4)
                        {
                            U8(4); U16((ushort)(dt.Date - TdsConst.Epoch1900).TotalDays); U16((ushort)dt.TimeOfDay.TotalMinutes);
                        }
                        else
                        {
                            U8(8);
                            I32((int)(dt.Date - TdsConst.Epoch1900).TotalDays);
                            U32((uint)Math.Round(dt.TimeOfDay.Ticks / (TimeSpan.TicksPerSecond / 300.0)));
                        }
                    }
                    return;
                case TdsConst.DATETIME2N:
                    if (isNull) { U8(0); return; }
                    {
                        var dt = ToDateTime(v);
                        int tl = TimeLen(t.Scale);
                        U8(tl + 3);
                        WriteTime(dt.TimeOfDay.Ticks, t.Scale, tl);
                        WriteDays(dt);
                    }
                    return;
                case TdsConst.DATEN:
                    if (isNull) { U8(0); return; }
                    U8(3); WriteDays(ToDateTime(v)); return;
                case TdsConst.TIMEN:
                    if (isNull) { U8(0); return; }
                    {
                        long ticks = v is TimeSpan ts ? ts.Ticks : v is TimeOnly to ? to.Ticks : ToDateTime(v).TimeOfDay.Ticks;
                        int tl = TimeLen(t.Scale);
                        U8(tl); WriteTime(ticks, t.Scale, tl);
                    }
                    return;
                case TdsConst.GUID:
                    if (isNull) { U8(0); return; }
                    U8(16); Bytes((v is Guid g ? g : Guid.Parse(v.ToString())).ToByteArray()); return;
                case TdsConst.NVARCHAR: case TdsConst.NCHAR:
                    {
                        if (isNull) { if (t.MaxLen == 0xFFFF) U64(ulong.MaxValue); else U16(0xFFFF); return; }
                        var b = Encoding.Unicode.GetBytes(ToText(v));
                        VarBytes(t, b);
                    }
                    return;
                case TdsConst.BIGVARCHR: case TdsConst.BIGCHAR:
                    {
                        if (isNull) { if (t.MaxLen == 0xFFFF) U64(ulong.MaxValue); else U16(0xFFFF); return; }
                        VarBytes(t, Cp1252.GetBytes(ToText(v)));
                    }
                    return;
                case TdsConst.BIGVARBIN: case TdsConst.BIGBINARY:
                    {
                        if (isNull) { if (t.MaxLen == 0xFFFF) U64(ulong.MaxValue); else U16(0xFFFF); return; }
                        var b = v as byte[] ?? Cp1252.GetBytes(ToText(v));
                        VarBytes(t, b);
                    }
                    return;
                // TypeInfo can describe DATETIMEOFFSETN, but this switch has no case for its
                // values, so a datetimeoffset column throws here when a row is written. SQL Server
                // does send such values.
                default:
                    throw new NotSupportedException("value of type " + t.Type);
            }
        }

        void VarBytes(TdsType t, byte[] b)
        {
            if (t.MaxLen == 0xFFFF)
            {
                U64((ulong)b.Length);
                int off = 0;
                while (off < b.Length)
                {
                    int n = Math.Min(b.Length - off, 0x7FFF0000);
                    U32((uint)n); ms.Write(b, off, n); off += n;
                }
                U32(0);
            }
            else
            {
                int n = Math.Min(b.Length, t.MaxLen);
                U16(n); ms.Write(b, 0, n);
            }
        }

        static int TimeLen(int scale) => scale <= 2 ? 3 : scale <= 4 ? 4 : 5;
        void WriteTime(long ticks, int scale, int len)
        {
            long v = ticks / (long)Math.Pow(10, 7 - scale);
            for (int i = 0; i < len; i++) U8((byte)(v >> (8 * i)));
        }
        void WriteDays(DateTime dt)
        {
            int days = (int)(dt.Date - DateTime.MinValue).TotalDays;
            U8((byte)days); U8((byte)(days >> 8)); U8((byte)(days >> 16));
        }

        public static bool ToBool(object v)
        {
            if (v is bool b) return b;
            // Strings "t" and "y" count as true here, and any other unrecognised string is false.
            // SQL Server's conversion to bit rejects such strings with a conversion error instead.
            if (v is string s) { s = s.Trim(); return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase) || s.Equals("t", StringComparison.OrdinalIgnoreCase) || s.Equals("y", StringComparison.OrdinalIgnoreCase); }
            return Convert.ToDecimal(v, CultureInfo.InvariantCulture) != 0;
        }

        public static DateTime ToDateTime(object v)
        {
            switch (v)
            {
                case DateTime d: return d;
                case DateTimeOffset o: return o.LocalDateTime;
                case DateOnly d0: return d0.ToDateTime(TimeOnly.MinValue);
                case string s: return DateTime.Parse(s, CultureInfo.InvariantCulture);
                default: return Convert.ToDateTime(v, CultureInfo.InvariantCulture);
            }
        }

        public static string ToText(object v)
        {
            switch (v)
            {
                case string s: return s;
                case bool b: return b ? "1" : "0";
                case DateTime d: return d.ToString(d.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
                case byte[] bytes: return Cp1252.GetString(bytes);
                case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
                default: return v.ToString();
            }
        }
    }

    /// <summary>Reads the request bodies that the client sends.</summary>
    sealed class TdsReader
    {
        readonly byte[] b;
        public int Pos;
        public TdsReader(byte[] data, int pos = 0) { b = data; Pos = pos; }
        public bool Eof => Pos >= b.Length;
        public int Remaining => b.Length - Pos;
        public byte U8() => b[Pos++];
        public ushort U16() { var v = (ushort)(b[Pos] | b[Pos + 1] << 8); Pos += 2; return v; }
        public uint U32() { var v = BitConverter.ToUInt32(b, Pos); Pos += 4; return v; }
        public ulong U64() { var v = BitConverter.ToUInt64(b, Pos); Pos += 8; return v; }
        public byte[] Bytes(int n) { var r = new byte[n]; Buffer.BlockCopy(b, Pos, r, 0, n); Pos += n; return r; }
        public string Ucs2(int chars) { var s = Encoding.Unicode.GetString(b, Pos, chars * 2); Pos += chars * 2; return s; }
        public string BVarChar() => Ucs2(U8());
        public string UsVarChar() => Ucs2(U16());

        public void SkipAllHeaders()
        {
            if (Remaining < 4) return;
            uint total = BitConverter.ToUInt32(b, Pos);
            if (total >= 4 && total <= Remaining) Pos += (int)total;
        }

        public TdsType ReadTypeInfo()
        {
            var t = new TdsType { Type = U8() };
            switch (t.Type)
            {
                case TdsConst.NULLTYPE: case TdsConst.INT1: case TdsConst.BIT: case TdsConst.INT2: case TdsConst.INT4: case TdsConst.INT8:
                case TdsConst.DATETIM4: case TdsConst.FLT4: case TdsConst.MONEY: case TdsConst.DATETIME: case TdsConst.FLT8: case TdsConst.MONEY4:
                    break;
                case TdsConst.INTN: case TdsConst.BITN: case TdsConst.FLTN: case TdsConst.MONEYN: case TdsConst.DATETIMN: case TdsConst.GUID:
                    t.MaxLen = U8(); break;
                case TdsConst.DECIMALN: case TdsConst.NUMERICN: case TdsConst.DECIMAL: case TdsConst.NUMERIC:
                    t.MaxLen = U8(); t.Precision = U8(); t.Scale = U8(); break;
                case TdsConst.DATEN: break;
                case TdsConst.TIMEN: case TdsConst.DATETIME2N: case TdsConst.DATETIMEOFFSETN: t.Scale = U8(); break;
                case TdsConst.NVARCHAR: case TdsConst.NCHAR: case TdsConst.BIGVARCHR: case TdsConst.BIGCHAR:
                    t.MaxLen = U16(); t.Collation = Bytes(5); break;
                case TdsConst.BIGVARBIN: case TdsConst.BIGBINARY:
                    t.MaxLen = U16(); break;
                case TdsConst.TEXT: case TdsConst.NTEXT:
                    t.MaxLen = (int)U32(); t.Collation = Bytes(5); break;
                case TdsConst.IMAGE:
                    t.MaxLen = (int)U32(); break;
                case TdsConst.XML:
                    if (U8() != 0) { BVarChar(); BVarChar(); UsVarChar(); }
                    t.MaxLen = 0xFFFF; break;
                default:
                    throw new NotSupportedException($"parameter type 0x{t.Type:X2} is not supported by the stand-in");
            }
            return t;
        }

        /// <summary>Reads one parameter value as a .NET object (DBNull.Value for NULL).</summary>
        public object ReadValue(TdsType t)
        {
            switch (t.Type)
            {
                case TdsConst.NULLTYPE: return DBNull.Value;
                case TdsConst.INT1: return (long)U8();
                case TdsConst.BIT: return U8() != 0;
                case TdsConst.INT2: return (long)(short)U16();
                case TdsConst.INT4: return (long)(int)U32();
                case TdsConst.INT8: return (long)U64();
                case TdsConst.FLT4: return (double)BitConverter.ToSingle(Bytes(4), 0);
                case TdsConst.FLT8: return BitConverter.ToDouble(Bytes(8), 0);
                case TdsConst.MONEY: return Money8();
                case TdsConst.MONEY4: return (decimal)(int)U32() / 10000m;
                case TdsConst.DATETIME: return DateTime8();
                case TdsConst.DATETIM4: return DateTime4();
                case TdsConst.INTN:
                    {
                        int n = U8();
                        if (n == 0) return DBNull.Value;
                        return n == 1 ? (long)U8() : n == 2 ? (long)(short)U16() : n == 4 ? (long)(int)U32() : (long)U64();
                    }
                case TdsConst.BITN: { int n = U8(); if (n == 0) return DBNull.Value; return U8() != 0; }
                case TdsConst.FLTN: { int n = U8(); if (n == 0) return DBNull.Value; return n == 4 ? (double)BitConverter.ToSingle(Bytes(4), 0) : BitConverter.ToDouble(Bytes(8), 0); }
                case TdsConst.MONEYN: { int n = U8(); if (n == 0) return DBNull.Value; return n == 4 ? (decimal)(int)U32() / 10000m : Money8(); }
                case TdsConst.DATETIMN: { int n = U8(); if (n == 0) return DBNull.Value; return n == 4 ? DateTime4() : DateTime8(); }
                case TdsConst.GUID: { int n = U8(); if (n == 0) return DBNull.Value; return new Guid(Bytes(16)); }
                case TdsConst.DECIMALN: case TdsConst.NUMERICN: case TdsConst.DECIMAL: case TdsConst.NUMERIC:
                    {
                        int n = U8();
                        if (n == 0) return DBNull.Value;
                        bool pos = U8() == 1;
                        var mag = new BigInteger(Bytes(n - 1), isUnsigned: true, isBigEndian: false);
                        var s = mag.ToString(CultureInfo.InvariantCulture).PadLeft(t.Scale + 1, '0');
                        if (t.Scale > 0) s = s.Insert(s.Length - t.Scale, ".");
                        var d = decimal.Parse(s, CultureInfo.InvariantCulture);
                        return pos ? d : -d;
                    }
                case TdsConst.DATEN:
                    {
                        int n = U8(); if (n == 0) return DBNull.Value;
                        return DateTime.MinValue.AddDays(Days3());
                    }
                case TdsConst.TIMEN:
                    {
                        int n = U8(); if (n == 0) return DBNull.Value;
                        return new TimeSpan(TimeTicks(n, t.Scale));
                    }
                case TdsConst.DATETIME2N:
                    {
                        int n = U8(); if (n == 0) return DBNull.Value;
                        long ticks = TimeTicks(n - 3, t.Scale);
                        return DateTime.MinValue.AddDays(Days3()).AddTicks(ticks);
                    }
                case TdsConst.DATETIMEOFFSETN:
                    {
                        int n = U8(); if (n == 0) return DBNull.Value;
                        long ticks = TimeTicks(n - 5, t.Scale);
                        var utc = DateTime.MinValue.AddDays(Days3()).AddTicks(ticks);
                        short offMin = (short)U16();
                        // The client sends the UTC time followed by the offset. This returns a
                        // plain DateTime shifted by the offset minutes, so the offset is lost. SQL
                        // Server keeps the value as a datetimeoffset.
                        return utc.AddMinutes(offMin);
                    }
                case TdsConst.NVARCHAR: case TdsConst.NCHAR:
                    {
                        var bytes = t.MaxLen == 0xFFFF ? Plp() : UsBytes();
                        return bytes == null ? DBNull.Value : Encoding.Unicode.GetString(bytes);
                    }
                case TdsConst.BIGVARCHR: case TdsConst.BIGCHAR:
                    {
                        var bytes = t.MaxLen == 0xFFFF ? Plp() : UsBytes();
                        return bytes == null ? DBNull.Value : TdsWriter.Cp1252.GetString(bytes);
                    }
                case TdsConst.BIGVARBIN: case TdsConst.BIGBINARY:
                    {
                        var bytes = t.MaxLen == 0xFFFF ? Plp() : UsBytes();
                        return bytes == null ? DBNull.Value : bytes;
                    }
                case TdsConst.XML:
                    {
                        var bytes = Plp();
                        return bytes == null ? DBNull.Value : Encoding.Unicode.GetString(bytes);
                    }
                case TdsConst.TEXT: case TdsConst.NTEXT: case TdsConst.IMAGE:
                    {
                        uint n = U32();
                        if (n == 0xFFFFFFFF) return DBNull.Value;
                        var bytes = Bytes((int)n);
                        if (t.Type == TdsConst.IMAGE) return bytes;
                        return t.Type == TdsConst.NTEXT ? Encoding.Unicode.GetString(bytes) : TdsWriter.Cp1252.GetString(bytes);
                    }
            }
            throw new NotSupportedException("value type " + t.Type);
        }

        byte[] UsBytes() { int n = U16(); if (n == 0xFFFF) return null; return Bytes(n); }
        byte[] Plp()
        {
            ulong total = U64();
            if (total == ulong.MaxValue) return null;
            var ms = new MemoryStream();
            while (true)
            {
                uint n = U32();
                if (n == 0) break;
                ms.Write(b, Pos, (int)n); Pos += (int)n;
            }
            return ms.ToArray();
        }
        decimal Money8() { long hi = (int)U32(); long lo = U32(); return (decimal)((hi << 32) | lo) / 10000m; }
        DateTime DateTime8() { int days = (int)U32(); uint t300 = U32(); return TdsConst.Epoch1900.AddDays(days).AddTicks((long)Math.Round(t300 * (TimeSpan.TicksPerSecond / 300.0))); }
        DateTime DateTime4() { int days = U16(); int mins = U16(); return TdsConst.Epoch1900.AddDays(days).AddMinutes(mins); }
        int Days3() { int d = b[Pos] | b[Pos + 1] << 8 | b[Pos + 2] << 16; Pos += 3; return d; }
        long TimeTicks(int len, int scale)
        {
            long v = 0;
            for (int i = 0; i < len; i++) v |= (long)b[Pos + i] << (8 * i);
            Pos += len;
            return v * (long)Math.Pow(10, 7 - scale);
        }
    }
}
