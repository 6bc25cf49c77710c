/*
 * Describes one command for SqlHelper.ExecuteNonQueryCommands: its text and type, a function that
 * builds parameters from a data item, and the items, each causing one execution.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;

namespace Melvetix.WebApi.Shared.Data
{
    public class SqlCommandInfo
    {
        public CommandType CommandType { get; private set; }
        public string CommandText { get; private set; }
        public Func<object, SqlParameter[]> GetParameters { get; private set; }
        public List<object> Data { get; private set; }
        public SqlCommandInfo(CommandType commandType, string commandText, Func<object, SqlParameter[]> getParameters, params object[] data)
        {
            CommandType = commandType;
            CommandText = commandText;
            GetParameters = getParameters;
            Data = new List<object>();
            // Calling the constructor with no data items gives an empty list, so the command runs
            // zero times.
            Data.AddRange(data);
        }
    }
}
