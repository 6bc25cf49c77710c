/*
 * Extends the SQL adapter contract with a function that reads a result value from a SqlDataReader.
 */
using System;
using System.Data.SqlClient;


namespace Melvetix.WebApi.Shared.Data.SqlAdapters
{
    public interface ISqlQueryAdapter<in TRequestType, out TResultType> : ISqlDataAdapter<TRequestType>
    {
        Func<SqlDataReader, TResultType> GetDataFromReader { get; }
    }
}
