/*
 * Base for the stored-procedure adapters, holding the procedure name, the function that turns a
 * request into SqlParameters and the connection string, all set once in the constructor.
 */
using System;
using System.Data.SqlClient;

namespace Melvetix.WebApi.Shared.Data.SqlAdapters
{
    public class SqlDataAdapter<TRequestType> : ISqlDataAdapter<TRequestType>
    {
        #region properties
        public string ConnectionString
        {
            get;private set;
        }
        public string ProcName
        {
            get; private set;
        }
        public Func<TRequestType, SqlParameter[]> GetParameters
        {
            get;private set;
        }
        #endregion
        #region constructor
        public SqlDataAdapter(string procName, Func<TRequestType, SqlParameter[]> getParameters, string connectionString = null)
        {
            ProcName = procName;
            GetParameters = getParameters;
            // A null connection string is stored as given; the SqlHelper methods reject null or
            // empty strings when a command runs.
            ConnectionString = connectionString;
        }
        #endregion
    }
}
