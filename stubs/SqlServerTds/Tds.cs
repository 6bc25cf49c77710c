// Part of the SQL Server stand-in (see Program.cs): reading and writing TDS tokens and values.
using System.Numerics;
using System.Text;

namespace SqlServerTds;

public class TdsReader(byte[] data, int position)
{
    int _position = position;
    public bool AtEnd => _position >= data.Length;
    public byte Byte() => data[_position++];
    public byte[] Bytes(int count) { var bytes = data.AsSpan(_position, count).ToArray(); _position += count; return bytes; }
    public ushort UShort() => BitConverter.ToUInt16(Bytes(2));
    public string Unicode(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));
}

public class TdsParameter
{
    public string Name;
    public bool Output;
    public TdsType Type;
    public object Value;

    public static TdsParameter Read(TdsReader reader)
    {
        var parameter = new TdsParameter { Name = reader.Unicode(reader.Byte()) };
        parameter.Output = (reader.Byte() & 0x01) != 0;
        parameter.Type = TdsType.Read(reader);
        parameter.Value = parameter.Type.ReadValue(reader);
        return parameter;
    }
}

/// <summary>A TYPE_INFO: the type byte and what follows it, with its value format.</summary>
public class TdsType
{
    const byte IntN = 0x26, BitN = 0x68, FloatN = 0x6D, DecimalN = 0x6A, NumericN = 0x6C, DateTimeN = 0x6F,
        GuidN = 0x24, NVarChar = 0xE7, VarChar = 0xA7, VarBinary = 0xA5;
    static readonly DateTime SqlEpoch = new DateTime(1900, 1, 1);
    /// <summary>SQL_Latin1_General_CP1_CI_AS.</summary>
    public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

    public byte Code;
    public int Length;
    public byte Precision, Scale;

    bool Variable => Code == NVarChar || Code == VarChar || Code == VarBinary;
    bool Plp => Variable && Length == 0xFFFF;

    /// <summary>
    /// Accepts only the types in the constants above, while SQL Server accepts others too: any
    /// other TYPE_INFO, such as DATE or DATETIME2, throws NotSupportedException.
    /// </summary>
    public static TdsType Read(TdsReader reader)
    {
        var type = new TdsType { Code = reader.Byte() };
        if (type.Variable)
        {
            type.Length = reader.UShort();
            // The collation bytes are skipped, so VARCHAR values are always read as Latin-1 rather
            // than in the code page of the collation the client sent.
            if (type.Code != VarBinary) reader.Bytes(5);
        }
        else if (type.Code is IntN or BitN or FloatN or DateTimeN or GuidN or DecimalN or NumericN)
        {
            type.Length = reader.Byte();
            if (type.Code is DecimalN or NumericN) { type.Precision = reader.Byte(); type.Scale = reader.Byte(); }
        }
        else throw new NotSupportedException($"TDS type 0x{type.Code:X2}");
        return type;
    }

    /// <summary>The column type for a MariaDB result column and the values it holds.</summary>
    public static TdsType ForColumn(Type clrType, IEnumerable<object> values)
    {
        // SQL Server reports each column's declared type; here the type follows the CLR type and
        // the values present. Decimals always get precision 38 and the largest scale found, so 1.5
        // and 2.25 give scale 2. Any type not matched below goes out as NVARCHAR(4000), or as
        // NVARCHAR(MAX) once a value exceeds 4000 characters.
        var present = values.Where(v => v != null && v != DBNull.Value).ToList();
        if (clrType == typeof(int) || clrType == typeof(short) || clrType == typeof(ushort) || clrType == typeof(byte) || clrType == typeof(sbyte))
            return new TdsType { Code = IntN, Length = 4 };
        if (clrType == typeof(long) || clrType == typeof(uint) || clrType == typeof(ulong)) return new TdsType { Code = IntN, Length = 8 };
        if (clrType == typeof(bool)) return new TdsType { Code = BitN, Length = 1 };
        if (clrType == typeof(float) || clrType == typeof(double)) return new TdsType { Code = FloatN, Length = 8 };
        if (clrType == typeof(DateTime)) return new TdsType { Code = DateTimeN, Length = 8 };
        if (clrType == typeof(Guid)) return new TdsType { Code = GuidN, Length = 16 };
        if (clrType == typeof(byte[])) return new TdsType { Code = VarBinary, Length = present.Any(v => ((byte[])v).Length > 8000) ? 0xFFFF : 8000 };
        if (clrType == typeof(decimal))
            return new TdsType { Code = DecimalN, Length = 17, Precision = 38, Scale = (byte)present.Select(v => (decimal.GetBits((decimal)v)[3] >> 16) & 0xFF).DefaultIfEmpty(0).Max() };
        return new TdsType { Code = NVarChar, Length = present.Any(v => v.ToString().Length > 4000) ? 0xFFFF : 8000 };
    }

    public void WriteInfo(BinaryWriter writer)
    {
        writer.Write(Code);
        if (Variable)
        {
            writer.Write((ushort)Length);
            if (Code != VarBinary) writer.Write(Collation);
        }
        else
        {
            writer.Write((byte)Length);
            if (Code is DecimalN or NumericN) { writer.Write(Precision); writer.Write(Scale); }
        }
    }

    public object ReadValue(TdsReader reader)
    {
        if (Variable)
        {
            byte[] bytes;
            if (Plp)
            {
                if (BitConverter.ToUInt64(reader.Bytes(8)) == ulong.MaxValue) return null;
                var all = new MemoryStream();
                for (int chunk; (chunk = BitConverter.ToInt32(reader.Bytes(4))) != 0;) all.Write(reader.Bytes(chunk));
                bytes = all.ToArray();
            }
            else
            {
                int length = reader.UShort();
                if (length == 0xFFFF) return null;
                bytes = reader.Bytes(length);
            }
            return Code == VarBinary ? bytes : Code == NVarChar ? Encoding.Unicode.GetString(bytes) : Encoding.Latin1.GetString(bytes);
        }
        int size = reader.Byte();
        if (size == 0) return null;
        var value = reader.Bytes(size);
        switch (Code)
        {
            case IntN: return size switch { 1 => value[0], 2 => BitConverter.ToInt16(value), 4 => BitConverter.ToInt32(value), _ => (object)BitConverter.ToInt64(value) };
            case BitN: return value[0] != 0;
            case FloatN: return size == 4 ? BitConverter.ToSingle(value) : BitConverter.ToDouble(value);
            case GuidN: return new Guid(value);
            case DateTimeN:
                return size == 4
                    ? SqlEpoch.AddDays(BitConverter.ToUInt16(value)).AddMinutes(BitConverter.ToUInt16(value, 2))
                    : SqlEpoch.AddDays(BitConverter.ToInt32(value)).AddTicks((long)Math.Round(BitConverter.ToUInt32(value, 4) * 10000000.0 / 300));
            default:
                var magnitude = new BigInteger(value.AsSpan(1), isUnsigned: true);
                var bits = new byte[12];
                magnitude.TryWriteBytes(bits, out _, isUnsigned: true);
                return new decimal(BitConverter.ToInt32(bits, 0), BitConverter.ToInt32(bits, 4), BitConverter.ToInt32(bits, 8), value[0] == 0, Scale);
        }
    }

    public void WriteValue(BinaryWriter writer, object value)
    {
        bool isNull = value == null || value == DBNull.Value;
        if (Variable)
        {
            byte[] bytes = isNull ? null : Code == VarBinary ? (byte[])value
                : Code == NVarChar ? Encoding.Unicode.GetBytes(Convert.ToString(value)) : Encoding.Latin1.GetBytes(Convert.ToString(value));
            if (Plp)
            {
                writer.Write(isNull ? ulong.MaxValue : (ulong)bytes.Length);
                if (isNull) return;
                if (bytes.Length > 0) { writer.Write(bytes.Length); writer.Write(bytes); }
                writer.Write(0);
            }
            else if (isNull) writer.Write((ushort)0xFFFF);
            else { writer.Write((ushort)bytes.Length); writer.Write(bytes); }
            return;
        }
        if (isNull) { writer.Write((byte)0); return; }
        writer.Write((byte)Length);
        switch (Code)
        {
            case IntN when Length == 1: writer.Write(Convert.ToByte(value)); break;
            case IntN when Length == 2: writer.Write(Convert.ToInt16(value)); break;
            case IntN when Length == 4: writer.Write(Convert.ToInt32(value)); break;
            case IntN: writer.Write(Convert.ToInt64(value)); break;
            case BitN: writer.Write(Convert.ToBoolean(value) ? (byte)1 : (byte)0); break;
            case FloatN when Length == 4: writer.Write(Convert.ToSingle(value)); break;
            case FloatN: writer.Write(Convert.ToDouble(value)); break;
            case GuidN: writer.Write(((Guid)value).ToByteArray()); break;
            case DateTimeN:
                var time = Convert.ToDateTime(value);
                writer.Write((time.Date - SqlEpoch).Days);
                writer.Write((uint)Math.Round(time.TimeOfDay.Ticks * 300.0 / 10000000));
                break;
            default:
                int[] parts = decimal.GetBits(Convert.ToDecimal(value));
                var mantissa = (new BigInteger((uint)parts[2]) << 64) | (new BigInteger((uint)parts[1]) << 32) | (uint)parts[0];
                mantissa *= BigInteger.Pow(10, Scale - ((parts[3] >> 16) & 0xFF));
                var bytes = new byte[Length - 1];
                mantissa.TryWriteBytes(bytes, out _, isUnsigned: true);
                writer.Write(parts[3] < 0 ? (byte)0 : (byte)1);
                writer.Write(bytes);
                break;
        }
    }
}

/// <summary>Collects the tokens of one response.</summary>
public class TokenWriter
{
    readonly MemoryStream _buffer = new();
    readonly BinaryWriter _writer;

    public TokenWriter() { _writer = new BinaryWriter(_buffer); }

    public byte[] ToArray() => _buffer.ToArray();

    public static byte[] BVarChar(string text) => new[] { (byte)text.Length }.Concat(Encoding.Unicode.GetBytes(text)).ToArray();
    public static byte[] BVarByte(byte[] bytes) => new[] { (byte)bytes.Length }.Concat(bytes).ToArray();

    public void Token(byte token, byte[] data) { _writer.Write(token); _writer.Write((ushort)data.Length); _writer.Write(data); }

    public void ReturnStatus(int status) { _writer.Write((byte)0x79); _writer.Write(status); }

    public void EnvChange(byte type, byte[] newValue, byte[] oldValue) => Token(0xE3, new[] { type }.Concat(newValue).Concat(oldValue).ToArray());

    public void Done(byte token, ushort status, ushort command, long count)
    {
        _writer.Write(token);
        _writer.Write(status);
        _writer.Write(command);
        _writer.Write(count);
    }

    public void ColumnMetadata(TdsType[] types, string[] names)
    {
        _writer.Write((byte)0x81);
        _writer.Write((ushort)types.Length);
        for (int i = 0; i < types.Length; i++)
        {
            // Each column goes out with user type 0 and only the nullable flag set, unlike SQL
            // Server, which reports the column's real nullability and other flags.
            _writer.Write(0);
            _writer.Write((ushort)0x0001);
            types[i].WriteInfo(_writer);
            _writer.Write(BVarChar(names[i]));
        }
    }

    public void Row(TdsType[] types, object[] values)
    {
        _writer.Write((byte)0xD1);
        for (int i = 0; i < types.Length; i++) types[i].WriteValue(_writer, values[i]);
    }

    public void ReturnValue(ushort ordinal, TdsParameter parameter, object value)
    {
        _writer.Write((byte)0xAC);
        _writer.Write(ordinal);
        _writer.Write(BVarChar(parameter.Name));
        _writer.Write((byte)0x01);
        _writer.Write(0);
        _writer.Write((ushort)0x0001);
        parameter.Type.WriteInfo(_writer);
        parameter.Type.WriteValue(_writer, value);
    }

    public void Error(int number, string message, string procedure)
    {
        var data = new MemoryStream();
        var writer = new BinaryWriter(data);
        writer.Write(number);
        writer.Write((byte)1);
        writer.Write((byte)16);
        writer.Write((ushort)message.Length);
        writer.Write(Encoding.Unicode.GetBytes(message));
        writer.Write(BVarChar("mariadb"));
        writer.Write(BVarChar(procedure));
        // Line number 1, state 1, severity 16 and server name mariadb are fixed for every error,
        // while SQL Server sends the real ones.
        writer.Write(1);
        Token(0xAA, data.ToArray());
    }
}
