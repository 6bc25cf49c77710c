/*
 * Groups a connection string, a ProcName and a function that builds a SqlParameter array from a
 * request.
 */
using System;
using System.Data.SqlClient;


namespace Melvetix.WebApi.Shared.Data.SqlAdapters
{
    public interface ISqlDataAdapter<in TRequestType>
    {
        string ConnectionString { get; }
        String ProcName { get; }
        Func<TRequestType, SqlParameter[]> GetParameters { get; }
    }
}
