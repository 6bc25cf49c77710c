/*
 * Runs one command once per item in a list on a single connection and transaction, rebuilding the
 * parameters from each item. The transaction is committed only if every execution succeeds; any
 * failure rolls back all items and rethrows the original exception.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Melvetix.WebApi.Shared.Data.SqlAdapters
{
    public class SqlBulkHelper
    {
        public static bool ExecuteBulkNonQuery<T>(string connectionString, System.Data.CommandType commandType, string commandText, IEnumerable<T> listItems, Func<T, SqlParameter[]> getParameters)
        {
            var rowsAffected = 0;
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();
                SqlTransaction transaction = connection.BeginTransaction();
                using (SqlCommand cmd = new SqlCommand(commandText, connection))
                {
                    cmd.CommandType = commandType;
                    cmd.Transaction = transaction;

                    try
                    {
                        foreach (var item in listItems)
                        {
                            // The same SqlCommand is reused for every item, so the previous item's
                            // parameters must be removed before the next set is attached.
                            cmd.Parameters.Clear();
                            cmd.Parameters.AddRange(getParameters(item));
                            rowsAffected += cmd.ExecuteNonQuery();
                        }
                        transaction.Commit();

                    }
                    catch (Exception)
                    {
                        transaction.Rollback();
                        throw;
                    }
                }
            }
            // The counts of all items are summed, so an empty list, or items that together report
            // zero rows, ends in an exception here. The check runs after Commit, so any changes
            // are already saved when it throws.
            if(rowsAffected==0)
            {
                throw new Exception("Bulk non-query failed.");
            }
            return true;
        }

    }
}
