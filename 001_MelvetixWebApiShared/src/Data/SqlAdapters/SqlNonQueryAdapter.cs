/*
 * Runs a stored procedure that returns no result set, building its parameters from a request, and
 * reports either the parameter objects or whether any rows changed.
 */
namespace Melvetix.WebApi.Shared.Data.SqlAdapters
{
    using System;
    using System.Data.SqlClient;
    public class SqlNonQueryAdapter<TRequestType> : SqlDataAdapter<TRequestType>
    {
        #region constructor
        public SqlNonQueryAdapter(string procName, Func<TRequestType, SqlParameter[]> getParameters, string connectionString = null)
            : base(procName, getParameters, connectionString)
        {

        }
        #endregion
        #region methods
        public SqlParameter[] GetOutputParameters(TRequestType request)
        {
            var parameters = GetParameters.Invoke(request);
            SqlHelper.ExecuteNonQuery(ConnectionString, System.Data.CommandType.StoredProcedure, ProcName, parameters);
            // The same array given to the command is returned, so Output and InputOutput
            // parameters carry the values the procedure set.
            return parameters;
        }
        public bool IsTrue(TRequestType request)
        {
            var parameters = GetParameters.Invoke(request);
            var rowsAffected = SqlHelper.ExecuteNonQuery(ConnectionString, System.Data.CommandType.StoredProcedure, ProcName, parameters);
            // The count comes from ExecuteNonQuery, so -1, which it returns when no row count is
            // reported, also counts as true.
            return rowsAffected != 0;
        }
        #endregion
    }
}
