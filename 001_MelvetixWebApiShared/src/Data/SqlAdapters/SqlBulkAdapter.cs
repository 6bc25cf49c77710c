/*
 * Pairs a stored procedure and its per-item parameter builder, held by the SqlDataAdapter base,
 * with a list of items, so one call runs the procedure once per item in a single transaction.
 */
namespace Melvetix.WebApi.Shared.Data.SqlAdapters
{
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;

    public class SqlBulkAdapter<TRequestType> : SqlDataAdapter<TRequestType>, IBulkSqlAdapter<TRequestType>
    {
        #region properties
        public IEnumerable<TRequestType> ListItems
        {
            get;
            private set;
        }
        #endregion
        #region constructor
        public SqlBulkAdapter(string procName, Func<TRequestType, SqlParameter[]> getParameters, IEnumerable<TRequestType> listItems, string connectionString = null)
            : base(procName, getParameters, connectionString)
        {
            ListItems = listItems;
        }
        #endregion
        #region methods
        public bool BulkRun()
        {
            // Returns true or throws: SqlBulkHelper raises an exception when the items affected no
            // rows, so false never comes back.
            return SqlBulkHelper.ExecuteBulkNonQuery(ConnectionString, System.Data.CommandType.StoredProcedure, ProcName, ListItems, GetParameters);
        }
        #endregion
    }
}
