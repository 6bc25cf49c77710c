/*
 * Extends the SQL adapter contract with an enumerable of request items of the same type.
 */
using System.Collections.Generic;

namespace Melvetix.WebApi.Shared.Data.SqlAdapters
{
    public interface IBulkSqlAdapter<TRequestType> : ISqlDataAdapter<TRequestType>
    {
        IEnumerable<TRequestType> ListItems { get; }
    }
}
