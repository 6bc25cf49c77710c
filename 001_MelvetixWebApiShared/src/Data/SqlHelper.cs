/*
 * Opens SQL Server connections and runs commands on them in three ways: one non-query, a data
 * reader whose connection closes with the reader, and a batch of commands in one transaction. The
 * public methods open the connection; the private overloads then build the command through
 * PrepareCommand, which attaches parameters through AttachParameters and opens the connection only
 * if it is still closed, reporting that back so the caller closes it.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;

namespace Melvetix.WebApi.Shared.Data
{
    public class SqlHelper
    {
        /// <summary>
        /// Tells the private ExecuteReader who closes the connection: with Internal the returned
        /// reader closes it, with External the caller does.
        /// </summary>
        private enum SqlConnectionOwnership
        {
            /// <summary>Connection is owned and managed by SqlHelper</summary>
            Internal,
            /// <summary>Connection is owned and managed by the caller</summary>
            External
        }
        /// <summary>
        /// Returns the count SqlCommand.ExecuteNonQuery reports. The private overload gets a
        /// timeout of 0, so the command waits without limit.
        /// </summary>
        public static int ExecuteNonQuery(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            if (connectionString == null || connectionString.Length == 0) throw new ArgumentNullException("connectionString");

            // Create & open a SqlConnection, and dispose of it after we are done.
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();

                // Call the overload that takes a connection in place of the connection string
                return ExecuteNonQuery(connection, commandType, 0, commandText, commandParameters);
            }
        }
        /// <summary>
        /// On success the connection opened here is not disposed: it goes to the reader with
        /// Internal ownership, so disposing the returned reader closes it, and callers must dispose
        /// the reader.
        /// </summary>
        public static SqlDataReader ExecuteReader(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            if (connectionString == null || connectionString.Length == 0) throw new ArgumentNullException("connectionString");
            SqlConnection connection = null;
            try
            {
                connection = new SqlConnection(connectionString);
                connection.Open();
                return ExecuteReader(connection, null, 0, commandType, commandText, commandParameters, SqlConnectionOwnership.Internal);
            }
            catch
            {
                // If opening or executing fails, no reader exists to close the connection, so it
                // is closed here before rethrowing.
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
                throw;
            }
        }
        /// <summary>
        /// Executes every SqlCommandInfo in order, once per data item, on one connection and one
        /// transaction, and commits only after all of them succeed.
        /// </summary>
        public static bool ExecuteNonQueryCommands(string connectionString, params SqlCommandInfo[] commandInfos)
        {
            var rowsAffected = 0;

            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();
                SqlTransaction transaction = connection.BeginTransaction();
                foreach (var commandInfo in commandInfos)
                {
                    var cmd = new SqlCommand(commandInfo.CommandText, connection);
                    try
                    {
                        cmd.CommandType = commandInfo.CommandType;
                        cmd.Transaction = transaction;
                        try
                        {
                            foreach (var item in commandInfo.Data)
                            {
                                cmd.Parameters.Clear();
                                cmd.Parameters.AddRange(commandInfo.GetParameters(item));
                                rowsAffected += cmd.ExecuteNonQuery();
                            }
                        }
                        catch (Exception)
                        {
                            // Rolling back undoes the earlier commands of the batch too, since all
                            // share the transaction; the finally block then disposes the command
                            // and the using block the connection as the exception leaves.
                            transaction.Rollback();
                            throw;
                        }
                    }
                    finally
                    {
                        if (cmd != null)
                        {
                            cmd.Dispose();
                        } 
                    }

                }
                transaction.Commit();
            }

            // The count is summed over all commands and items and checked after Commit, so a batch
            // with no data items, or a total of zero, throws although the transaction is already
            // committed.
            if (rowsAffected == 0)
            {
                throw new Exception("Bulk non-query failed.");
            }
            return true;
        }
        #region private methods
        /// <summary>
        /// Skips null entries and turns a null Value on an Input or InputOutput parameter into
        /// DBNull.Value, so it is sent as SQL NULL; other directions are added unchanged.
        /// </summary>
        private static void AttachParameters(SqlCommand command, SqlParameter[] commandParameters)
        {
            if (command == null) throw new ArgumentNullException("command");
            if (commandParameters != null)
            {
                foreach (SqlParameter p in commandParameters)
                {
                    if (p != null)
                    {
                        // Check for derived output value with no value assigned
                        if ((p.Direction == ParameterDirection.InputOutput || p.Direction == ParameterDirection.Input) &&
                            (p.Value == null))
                        {
                            p.Value = DBNull.Value;
                        }

                        command.Parameters.Add(p);
                    }
                }
            }
        }

        /// <summary>
        /// mustCloseConnection is true only when PrepareCommand had to open the connection, and
        /// only then is it closed here; from the public overload the connection is already open, so
        /// its using block closes it.
        /// </summary>
        private static Int32 ExecuteNonQuery(SqlConnection connection, CommandType commandType, int commandTimeOut, string commandText, params SqlParameter[] commandParameters)
        {
            if (connection == null)
            {
                throw new ArgumentException("connection");
            }

            bool mustCloseConnection = false;
            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = commandTimeOut;
            PrepareCommand(cmd, connection, null, commandType, commandText, commandParameters, out mustCloseConnection);
            int rowsAffected = cmd.ExecuteNonQuery();
            // Clearing detaches the SqlParameter objects from this command, so the caller can
            // attach the same objects to another command, which ADO.NET refuses while a parameter
            // still belongs to a collection.
            cmd.Parameters.Clear();
            if (mustCloseConnection)
            {
                connection.Close();
                connection.Dispose();
            }
            return rowsAffected;
        }
        private static SqlDataReader ExecuteReader(SqlConnection connection, SqlTransaction transaction, int commandTimeOut, CommandType commandType, string commandText, SqlParameter[] commandParameters, SqlConnectionOwnership connectionOwnership)
        {
            if (connection == null) throw new ArgumentNullException("connection");

            bool mustCloseConnection = false;
            // Value for SqlCommand.CommandTimeout property set to an infinite time-out period while waiting for a response from SQL Server.
            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = commandTimeOut;
            try
            {
                PrepareCommand(cmd, connection, transaction, commandType, commandText, commandParameters, out mustCloseConnection);
                SqlDataReader dataReader = (connectionOwnership == SqlConnectionOwnership.External) ? cmd.ExecuteReader() : cmd.ExecuteReader(CommandBehavior.CloseConnection);
                bool canClear = true;
                // Parameters are cleared only when all are Input; any Output, InputOutput or
                // ReturnValue parameter keeps them attached, since those values are filled in only
                // after the reader is closed.
                foreach (SqlParameter commandParameter in cmd.Parameters)
                {
                    if (commandParameter.Direction != ParameterDirection.Input)
                        canClear = false;
                }

                if (canClear)
                {
                    cmd.Parameters.Clear();
                }
                return dataReader;
            }
            catch
            {
                // From the public ExecuteReader the connection is already open, so this flag is
                // false and that method's own catch closes it.
                if (mustCloseConnection)
                {
                    connection.Close();
                    connection.Dispose();
                }
                throw;
            }
        }
        private static void PrepareCommand(SqlCommand command, SqlConnection connection, SqlTransaction transaction, CommandType commandType, string commandText, SqlParameter[] commandParameters, out bool mustCloseConnection)
        {
            if (command == null) throw new ArgumentNullException("command");
            if (commandText == null || commandText.Length == 0) throw new ArgumentNullException("commandText");

            // If the provided connection is not open, we will open it
            if (connection.State != ConnectionState.Open)
            {
                mustCloseConnection = true;
                connection.Open();
            }
            else
            {
                mustCloseConnection = false;
            }

            // Associate the connection with the command
            command.Connection = connection;

            // Set the command text (stored procedure name or SQL statement)
            command.CommandText = commandText;

            // If we were provided a transaction, assign it.
            if (transaction != null)
            {
                // A committed or rolled-back SqlTransaction has a null Connection, so such a
                // transaction is rejected before it is assigned.
                if (transaction.Connection == null) throw new ArgumentException("The transaction was rollbacked or commited, please provide an open transaction.", "transaction");
                command.Transaction = transaction;
            }

            // Set the command type
            command.CommandType = commandType;

            // Attach the command parameters if they are provided
            if (commandParameters != null)
            {
                AttachParameters(command, commandParameters);
            }
            return;
        }
        #endregion

    }
}
