// Stand-in for SQL Server, which these machines can't have: a TDS 7.4 endpoint on 127.0.0.1 for the
// managed System.Data.SqlClient (PRELOGIN without encryption, LOGIN7, SQL batch, RPC, transaction
// manager requests) that runs every call on MariaDB through MySqlConnector:
//   RPC of a procedure   -> the MariaDB procedure of that name (schema prefix dropped), parameters
//                           by name; output parameters come back as RETURNVALUE, then RETURNSTATUS.
//   RPC sp_executesql    -> its text as given, with its parameters by name.
//   SQL batch            -> its text as given.
//   begin/commit/rollback of a transaction -> the same on that client's MariaDB connection.
// Result sets go back as COLMETADATA and ROW tokens, rows affected in the DONE counts, and a MariaDB
// error as an ERROR token. Logins are not checked: every client gets a connection of the MariaDB
// account given at the start.
// Start: SqlServerTds <port> "<MySqlConnector connection string>"
using System.Net;
using System.Net.Sockets;
using MySqlConnector;

int port = int.Parse(args[0]);
string mariaDb = args[1];
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
while (true)
{
    var client = listener.AcceptTcpClient();
    new Thread(() => new SqlServerTds.Session(client, mariaDb).Run()) { IsBackground = true }.Start();
}
