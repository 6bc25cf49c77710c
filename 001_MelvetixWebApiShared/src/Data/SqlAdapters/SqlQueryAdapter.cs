/*
 * Runs a stored procedure through SqlHelper.ExecuteReader and turns its rows into results with a
 * caller-supplied mapping function. Parameters come from the request through GetParameters unless
 * an array is passed in directly. Every method disposes the reader before returning, which also
 * closes the connection SqlHelper opened for it.
 */
namespace Melvetix.WebApi.Shared.Data.SqlAdapters
{
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    public class SqlQueryAdapter<TRequestType, TResultType> : SqlDataAdapter<TRequestType>, ISqlQueryAdapter<TRequestType, TResultType>
    {
        #region properties
        /// <summary>
        /// For the list and single methods this is called with the reader already on a row;
        /// GetResult instead passes it before any Read.
        /// </summary>
        public Func<SqlDataReader, TResultType> GetDataFromReader
        {
            get;private set;
        }
        #endregion
        #region constructor
        public SqlQueryAdapter(string procName, Func<TRequestType, SqlParameter[]> getParameters, Func<SqlDataReader, TResultType> getFromReader, string connectionString = null)
            : base(procName, getParameters, connectionString)
        {
            GetDataFromReader = getFromReader;
        }
        #endregion
        #region methods

        public List<TResultType> GetListFromSqlReader(TRequestType request)
        {
            var parameters = GetParameters.Invoke(request);

            return GetListFromSqlReader(parameters);
        }
        public List<TResultType> GetListFromSqlReader(SqlParameter[] parameters)
        {
            var returnList = new List<TResultType>();
            using (var reader = SqlHelper.ExecuteReader(ConnectionString, System.Data.CommandType.StoredProcedure, ProcName, parameters))
            {
                returnList = new List<TResultType>();
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        // The mapping function must take the current row's values here, because
                        // the next Read moves the reader on.
                        returnList.Add(GetDataFromReader.Invoke(reader));
                    }
                }
            }
            return returnList;
        }

        /// <summary>
        /// Only the first row is mapped and any further rows are ignored; an empty result gives
        /// default(TResultType). When parameters are given, the request is not used.
        /// </summary>
        public TResultType GetSingleFromSqlReader(TRequestType request, SqlParameter[] parameters = null)
        {
            var result = default(TResultType);
            if (parameters == null)
            {
                parameters = GetParameters.Invoke(request);
            }

            using (var reader = SqlHelper.ExecuteReader(ConnectionString, System.Data.CommandType.StoredProcedure, ProcName, parameters))
            {
                if (reader.Read())
                {
                    result = GetDataFromReader.Invoke(reader);
                }
            }
            return result;
        }

        public TResultType GetResult(TRequestType request, SqlParameter[] parameters = null)
        {
            if (parameters == null)
            {
                parameters = GetParameters.Invoke(request);
            }

            var response = default(TResultType);
            using (var reader = SqlHelper.ExecuteReader(ConnectionString, System.Data.CommandType.StoredProcedure, ProcName, parameters))
            {
                // The reader is handed over before any Read, so the mapping function must call
                // Read itself, which lets it fold several rows or result sets into one value.
                response = GetDataFromReader.Invoke(reader);
            }

            return response;
        }
        #endregion
    }
}
