using System;
using System.Data.SqlClient;
using System.Diagnostics;
using Melvetix.WebApi.Shared.Data.SqlAdapters;
using Melvetix.WebApi.Shared.Logging;

namespace Melvetix.WebApi.Shared.Example
{
    /// <summary>
    /// Calls the stored procedure example_get_cards through SqlQueryAdapter and logs each row through
    /// Logger. Argument: the connection string (default: the SQL Server stand-in on this machine).
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            Trace.Listeners.Add(new ConsoleTraceListener());
            string connectionString = args.Length > 0 ? args[0] : "Data Source=127.0.0.1,14330;User ID=example;Password=example;Initial Catalog=backend";

            var cards = new SqlQueryAdapter<decimal, string>("dbo.example_get_cards",
                minAmount => new[] { new SqlParameter("@p_min_amount", minAmount) },
                reader => string.Format("card {0}: {1}, {2:0.00}", reader.GetInt32(0), reader.GetString(1), reader.GetDecimal(2)),
                connectionString);

            foreach (string card in cards.GetListFromSqlReader(10m))
            {
                Microsoft.Practices.EnterpriseLibrary.Logging.LogEntry entry;
                Logger.Info(card, out entry, "Example");
            }
        }
    }
}
