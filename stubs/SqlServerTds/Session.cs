// Part of the SQL Server stand-in (see Program.cs): one client connection and its MariaDB connection.
using System.Data;
using System.Net.Sockets;
using System.Text;
using MySqlConnector;

namespace SqlServerTds;

public class Session(TcpClient client, string mariaDbConnectionString)
{
    const byte SqlBatch = 0x01, Rpc = 0x03, Attention = 0x06, TransactionManager = 0x0E, Login7 = 0x10, PreLogin = 0x12;
    const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;
    const ushort SelectCommand = 0xC1, OtherCommand = 0xE0;
    const ushort SpExecuteSql = 10;
    static readonly byte[] TransactionId = BitConverter.GetBytes(1L);

    readonly NetworkStream _stream = client.GetStream();
    MySqlConnection _db;
    int _packetSize = 4096;
    bool _inTransaction;

    public void Run()
    {
        using (client)
        {
            try
            {
                while (ReadMessage(out byte type, out byte status, out byte[] body))
                {
                    var reply = new TokenWriter();
                    // A pooled connection handed out again is reset: an open transaction is dropped.
                    if ((status & 0x18) != 0 && _inTransaction) Run("ROLLBACK");
                    switch (type)
                    {
                        case PreLogin: SendPreLogin(); continue;
                        case Login7: Login(body, reply); break;
                        case SqlBatch: Batch(body, reply); break;
                        case Rpc: RemoteCall(body, reply); break;
                        case TransactionManager: Transaction(body, reply); break;
                        // Only acknowledges the attention, unlike SQL Server, which stops the
                        // current request: requests run one at a time on this thread, so nothing
                        // is still running to cancel.
                        case Attention: reply.Done(0xFD, DoneAttention, 0, 0); break;
                        default: throw new NotSupportedException("TDS packet type " + type);
                    }
                    Send(0x04, reply.ToArray());
                }
            }
            catch (IOException) { }
            finally { _db?.Dispose(); }
        }
    }

    bool ReadMessage(out byte type, out byte status, out byte[] body)
    {
        var message = new MemoryStream();
        var header = new byte[8];
        type = status = 0;
        do
        {
            if (!ReadFully(header)) { body = null; return false; }
            type = header[0];
            status = header[1];
            var data = new byte[(header[2] << 8 | header[3]) - 8];
            if (!ReadFully(data)) { body = null; return false; }
            message.Write(data);
        } while ((header[1] & 0x01) == 0);
        body = message.ToArray();
        return true;
    }

    bool ReadFully(byte[] buffer)
    {
        for (int read = 0, n; read < buffer.Length; read += n)
            if ((n = _stream.Read(buffer, read, buffer.Length - read)) == 0) return false;
        return true;
    }

    void Send(byte type, byte[] payload)
    {
        int max = _packetSize - 8, offset = 0;
        byte packetId = 1;
        do
        {
            int length = Math.Min(max, payload.Length - offset);
            bool last = offset + length == payload.Length;
            var packet = new byte[length + 8];
            packet[0] = type;
            packet[1] = (byte)(last ? 1 : 0);
            packet[2] = (byte)((length + 8) >> 8);
            packet[3] = (byte)(length + 8);
            packet[5] = 0x34;
            packet[6] = packetId++;
            Array.Copy(payload, offset, packet, 8, length);
            _stream.Write(packet);
            offset += length;
        } while (offset < payload.Length);
    }

    void SendPreLogin()
    {
        // VERSION, ENCRYPTION (not supported), INSTOPT, MARS (off); each option: token, offset, length.
        byte[][] values = { new byte[] { 12, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[] { 0 } };
        byte[] tokens = { 0, 1, 2, 4 };
        var body = new MemoryStream();
        int offset = tokens.Length * 5 + 1;
        for (int i = 0; i < tokens.Length; i++)
        {
            body.Write(new[] { tokens[i], (byte)(offset >> 8), (byte)offset, (byte)0, (byte)values[i].Length });
            offset += values[i].Length;
        }
        body.WriteByte(0xFF);
        foreach (var value in values) body.Write(value);
        Send(0x04, body.ToArray());
    }

    void Login(byte[] login, TokenWriter reply)
    {
        _packetSize = BitConverter.ToInt32(login, 8);
        // The database named in LOGIN7 is ignored, unlike SQL Server, which opens the requested
        // database: every session uses the one in the MariaDB connection string.
        _db = new MySqlConnection(mariaDbConnectionString);
        _db.Open();
        reply.EnvChange(1, TokenWriter.BVarChar(_db.Database), TokenWriter.BVarChar("master"));
        reply.EnvChange(7, TokenWriter.BVarByte(TdsType.Collation), TokenWriter.BVarByte(Array.Empty<byte>()));
        var ack = new MemoryStream();
        ack.Write(new byte[] { 1, 0x74, 0, 0, 4 });
        ack.Write(TokenWriter.BVarChar("Microsoft SQL Server"));
        ack.Write(new byte[] { 12, 0, 0x07, 0xD0 });
        reply.Token(0xAD, ack.ToArray());
        reply.EnvChange(4, TokenWriter.BVarChar(_packetSize.ToString()), TokenWriter.BVarChar(_packetSize.ToString()));
        reply.Done(0xFD, 0, 0, 0);
    }

    void Run(string sql)
    {
        using var command = new MySqlCommand(sql, _db);
        command.ExecuteNonQuery();
        _inTransaction = sql == "START TRANSACTION";
    }

    static int SkipAllHeaders(byte[] body) => BitConverter.ToInt32(body, 0);

    void Batch(byte[] body, TokenWriter reply)
    {
        int start = SkipAllHeaders(body);
        Execute(Encoding.Unicode.GetString(body, start, body.Length - start), null, reply, false);
    }

    void Transaction(byte[] body, TokenWriter reply)
    {
        var reader = new TdsReader(body, SkipAllHeaders(body));
        // Only begin, commit and rollback are handled. The isolation level, transaction name and
        // flags after the request type are ignored, and every connection gets the same fixed
        // transaction descriptor, where SQL Server issues a distinct one.
        switch (reader.UShort())
        {
            case 5:
                Run("START TRANSACTION");
                reply.EnvChange(8, TokenWriter.BVarByte(TransactionId), TokenWriter.BVarByte(Array.Empty<byte>()));
                break;
            case 7:
                Run("COMMIT");
                reply.EnvChange(9, TokenWriter.BVarByte(Array.Empty<byte>()), TokenWriter.BVarByte(TransactionId));
                break;
            case 8:
                Run("ROLLBACK");
                reply.EnvChange(10, TokenWriter.BVarByte(Array.Empty<byte>()), TokenWriter.BVarByte(TransactionId));
                break;
            default:
                throw new NotSupportedException("transaction request");
        }
        reply.Done(0xFD, 0, 0, 0);
    }

    void RemoteCall(byte[] body, TokenWriter reply)
    {
        var reader = new TdsReader(body, SkipAllHeaders(body));
        ushort nameLength = reader.UShort();
        string procedure = nameLength == 0xFFFF ? (reader.UShort() == SpExecuteSql ? "sp_executesql" : null) : reader.Unicode(nameLength);
        reader.UShort();
        var parameters = new List<TdsParameter>();
        while (!reader.AtEnd) parameters.Add(TdsParameter.Read(reader));

        if (procedure == "sp_executesql")
        {
            string text = (string)parameters[0].Value;
            Execute(text, parameters.Skip(2).ToList(), reply, true);
            return;
        }
        // Of the system procedures called by id, only sp_executesql is served here; others, such
        // as sp_prepare or sp_cursoropen, are refused, though SQL Server runs them.
        if (procedure == null) throw new NotSupportedException("system procedure");
        procedure = procedure.Substring(procedure.LastIndexOf('.') + 1).Trim('[', ']');
        Execute(procedure, parameters, reply, true, CommandType.StoredProcedure);
    }

    /// <summary>Runs one call on MariaDB and writes its results, output values and done tokens.</summary>
    void Execute(string text, List<TdsParameter> parameters, TokenWriter reply, bool remoteCall, CommandType commandType = CommandType.Text)
    {
        using var command = new MySqlCommand(text, _db) { CommandType = commandType };
        var sent = new List<(TdsParameter Tds, MySqlParameter Db)>();
        foreach (var p in parameters ?? new List<TdsParameter>())
        {
            var dbParameter = new MySqlParameter(p.Name, p.Value ?? DBNull.Value)
            {
                Direction = p.Output ? ParameterDirection.InputOutput : ParameterDirection.Input
            };
            command.Parameters.Add(dbParameter);
            sent.Add((p, dbParameter));
        }
        byte doneInProc = remoteCall ? (byte)0xFF : (byte)0xFD, doneLast = remoteCall ? (byte)0xFE : (byte)0xFD;
        try
        {
            int affected;
            using (var reader = command.ExecuteReader())
            {
                do
                {
                    if (reader.FieldCount == 0) continue;
                    // All rows of a result set are buffered before its metadata is written,
                    // because the column types are chosen from the values; SQL Server streams rows
                    // instead.
                    var rows = new List<object[]>();
                    while (reader.Read())
                    {
                        var row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row);
                    }
                    var columns = Enumerable.Range(0, reader.FieldCount)
                        .Select(i => TdsType.ForColumn(reader.GetFieldType(i), rows.Select(r => r[i]))).ToArray();
                    reply.ColumnMetadata(columns, Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToArray());
                    foreach (var row in rows) reply.Row(columns, row);
                    reply.Done(doneInProc, DoneMore | DoneCount, SelectCommand, rows.Count);
                } while (reader.NextResult());
                affected = reader.RecordsAffected;
            }
            if (remoteCall)
            {
                ushort ordinal = 0;
                foreach (var (tds, db) in sent)
                {
                    if (tds.Output) reply.ReturnValue(ordinal, tds, db.Value);
                    ordinal++;
                }
                // Always 0 here, whereas SQL Server returns the procedure's RETURN value.
                reply.ReturnStatus(0);
            }
            reply.Done(doneLast, affected >= 0 ? DoneCount : (ushort)0, OtherCommand, Math.Max(affected, 0));
        }
        catch (MySqlException ex)
        {
            reply.Error(ex.Number, ex.Message, commandType == CommandType.StoredProcedure ? text : "");
            reply.Done(doneLast, DoneError, OtherCommand, 0);
        }
    }
}
