/*
 * Runs the SQL adapters against a live database. SqlSchema, a class fixture, rebuilds the
 * test_cards table with three rows and creates its procedures once before the tests. Each test
 * then reads through the query adapter, writes through the non-query and bulk adapters, or runs
 * several commands in one transaction. Rows added by the tests use ids from 201 upward and holder
 * names of their own. The read procedure returns only ids below 100, so the tests give the same
 * results in any order.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Melvetix.WebApi.Shared.Data;
using Melvetix.WebApi.Shared.Data.SqlAdapters;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// One row of test_cards, filled by the row mapper below from the columns in SELECT order.
    /// </summary>
    public class StoredCard
    {
        public int Id { get; set; }
        public string Holder { get; set; }
        public decimal Amount { get; set; }
    }

    /// <summary>The tests' own tables and MariaDB procedures, created through the SQL Server stand-in.</summary>
    public class SqlSchema
    {
        public const string ConnectionString = "Data Source=127.0.0.1,14330;User ID=tests;Password=tests;Initial Catalog=backend";

        /// <summary>
        /// xUnit builds this fixture once for SqlTests. The table is therefore dropped and refilled
        /// on each run, and rows inserted by an earlier run cannot collide with the inserts.
        /// </summary>
        public SqlSchema()
        {
            foreach (string sql in new[]
            {
                "DROP TABLE IF EXISTS test_cards",
                "CREATE TABLE test_cards (id INT PRIMARY KEY, holder VARCHAR(50), amount DECIMAL(10,2))",
                "INSERT INTO test_cards VALUES (1, 'Ann', 12.50), (2, 'Bob', 7.25), (3, 'Cy', 30.00)",
                "CREATE OR REPLACE PROCEDURE test_get_cards(IN p_min DECIMAL(10,2)) SELECT id, holder, amount FROM test_cards WHERE amount >= p_min AND id < 100 ORDER BY id",
                "CREATE OR REPLACE PROCEDURE test_count_cards(IN p_holder VARCHAR(50), OUT p_count INT) SELECT COUNT(*) INTO p_count FROM test_cards WHERE holder = p_holder",
                "CREATE OR REPLACE PROCEDURE test_add_card(IN p_id INT, IN p_holder VARCHAR(50)) INSERT INTO test_cards (id, holder, amount) VALUES (p_id, p_holder, 1)",
                "CREATE OR REPLACE PROCEDURE test_rename_card(IN p_id INT, IN p_holder VARCHAR(50)) UPDATE test_cards SET holder = p_holder WHERE id = p_id",
            })
                SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.Text, sql);
        }

        /// <summary>
        /// Returns the first column of the first row; where is the text placed after WHERE.
        /// </summary>
        public static int Count(string where)
        {
            using (var reader = SqlHelper.ExecuteReader(ConnectionString, CommandType.Text, "SELECT COUNT(*) FROM test_cards WHERE " + where))
            {
                reader.Read();
                return Convert.ToInt32(reader[0]);
            }
        }
    }

    public class SqlTests : IClassFixture<SqlSchema>
    {
        /// <summary>
        /// Reads the columns by position, 0 to 2, matching id, holder and amount in the procedure's
        /// SELECT.
        /// </summary>
        static readonly SqlQueryAdapter<decimal, StoredCard> Cards = new SqlQueryAdapter<decimal, StoredCard>("dbo.test_get_cards",
            min => new[] { new SqlParameter("@p_min", min) },
            reader => new StoredCard { Id = reader.GetInt32(0), Holder = reader.GetString(1), Amount = reader.GetDecimal(2) },
            SqlSchema.ConnectionString);

        /// <summary>
        /// id is typed object so the same builder serves both the int items of the adapters and the
        /// boxed items of SqlCommandInfo.
        /// </summary>
        static SqlParameter[] Card(object id, string holder) { return new[] { new SqlParameter("@p_id", id), new SqlParameter("@p_holder", holder) }; }

        [Fact]
        public void QueryAdapterReadsStoredProcedureRowsIntoObjects()
        {
            // A minimum of 10 keeps the amounts 12.50 and 30.00 and drops 7.25, which gives ids 1
            // and 3 in id order.
            var cards = Cards.GetListFromSqlReader(10m);
            Assert.Equal(new[] { 1, 3 }, cards.Select(c => c.Id));
            Assert.Equal("Ann", cards[0].Holder);
            Assert.Equal(12.50m, cards[0].Amount);
        }

        [Fact]
        public void QueryAdapterReadsSingleRowsAndWholeResults()
        {
            // No amount reaches 1000, so the list is empty and GetSingle returns null. With a
            // minimum of 10, GetSingle returns the first row, id 1.
            Assert.Empty(Cards.GetListFromSqlReader(1000m));
            Assert.Equal("Ann", Cards.GetSingleFromSqlReader(10m).Holder);
            Assert.Null(Cards.GetSingleFromSqlReader(1000m));
            // Parameters passed in replace the ones built from the input: @p_min 13 leaves only id
            // 3, although 1000 alone finds nothing.
            Assert.Equal("Cy", Cards.GetSingleFromSqlReader(1000m, new[] { new SqlParameter("@p_min", 13m) }).Holder);

            // With a reader function that reads every row itself, GetResult hands back whatever
            // the function returns. At a minimum of 0, that is the three rows below id 100.
            var count = new SqlQueryAdapter<decimal, int>("test_get_cards", min => new[] { new SqlParameter("@p_min", min) },
                reader => { int rows = 0; while (reader.Read()) rows++; return rows; }, SqlSchema.ConnectionString);
            Assert.Equal(3, count.GetResult(0m));
        }

        [Fact]
        public void NonQueryAdapterReturnsOutputValuesAndRowsTouched()
        {
            var counter = new SqlNonQueryAdapter<string>("test_count_cards",
                holder => new[] { new SqlParameter("@p_holder", holder), new SqlParameter("@p_count", SqlDbType.Int) { Direction = ParameterDirection.Output } },
                SqlSchema.ConnectionString);
            // Index 1 is @p_count, the output parameter, which is filled after the call.
            Assert.Equal(1, counter.GetOutputParameters("Ann")[1].Value);
            Assert.Equal(0, counter.GetOutputParameters("Nobody")[1].Value);

            var rename = new SqlNonQueryAdapter<int>("test_rename_card", id => Card(id, "Renamed"), SqlSchema.ConnectionString);
            // IsTrue reports whether the call touched a row: id 2 exists and id 99 does not.
            Assert.True(rename.IsTrue(2));
            Assert.False(rename.IsTrue(99));
        }

        [Fact]
        public void BulkAdapterRunsEveryItemInOneTransaction()
        {
            Assert.True(new SqlBulkAdapter<int>("test_add_card", id => Card(id, "Bulk"), new[] { 201, 202, 203 }, SqlSchema.ConnectionString).BulkRun());
            Assert.Equal(3, SqlSchema.Count("holder = 'Bulk'"));

            // 204 is new, but 201 was inserted above. The second insert therefore breaks the
            // primary key, and the whole batch, 204 included, is rolled back.
            var duplicate = new SqlBulkAdapter<int>("test_add_card", id => Card(id, "Partial"), new[] { 204, 201 }, SqlSchema.ConnectionString);
            Assert.Throws<SqlException>(() => duplicate.BulkRun());
            Assert.Equal(0, SqlSchema.Count("holder = 'Partial'"));

            // Updating ids that do not exist touches no row, which fails with a plain Exception;
            // Assert.Throws requires that exact type.
            var untouched = new SqlBulkAdapter<int>("test_rename_card", id => Card(id, "None"), new[] { 998, 999 }, SqlSchema.ConnectionString);
            Assert.Equal("Bulk non-query failed.", Assert.Throws<Exception>(() => untouched.BulkRun()).Message);
        }

        [Fact]
        public void NonQueryCommandsCommitTogetherOrRollBackTogether()
        {
            Func<object, SqlParameter[]> add = id => Card(id, "Command");
            // Both commands run in one transaction. The text UPDATE receives @p_holder too but
            // uses only @p_id.
            Assert.True(SqlHelper.ExecuteNonQueryCommands(SqlSchema.ConnectionString,
                new SqlCommandInfo(CommandType.StoredProcedure, "test_add_card", add, 301, 302),
                new SqlCommandInfo(CommandType.Text, "UPDATE test_cards SET amount = 5 WHERE id = @p_id", add, 301)));
            Assert.Equal(2, SqlSchema.Count("holder = 'Command'"));
            Assert.Equal(1, SqlSchema.Count("id = 301 AND amount = 5"));

            // 303 goes in first, then 301 clashes with the earlier insert, and 303 is rolled back
            // along with it.
            Assert.Throws<SqlException>(() => SqlHelper.ExecuteNonQueryCommands(SqlSchema.ConnectionString,
                new SqlCommandInfo(CommandType.StoredProcedure, "test_add_card", add, 303),
                new SqlCommandInfo(CommandType.StoredProcedure, "test_add_card", add, 301)));
            Assert.Equal(0, SqlSchema.Count("id = 303"));

            Assert.Equal("Bulk non-query failed.", Assert.Throws<Exception>(() => SqlHelper.ExecuteNonQueryCommands(SqlSchema.ConnectionString,
                new SqlCommandInfo(CommandType.StoredProcedure, "test_rename_card", id => Card(id, "None"), 997))).Message);
        }

        [Fact]
        public void EmptyConnectionStringIsRefused()
        {
            // The empty connection string is refused when a call is made, not when the adapter is
            // built, with ParamName connectionString.
            var adapter = new SqlQueryAdapter<decimal, StoredCard>("test_get_cards", min => new SqlParameter[0], reader => null, "");
            Assert.Equal("connectionString", Assert.Throws<ArgumentNullException>(() => adapter.GetListFromSqlReader(0m)).ParamName);
            // When the connection string is left out, it is refused the same way.
            Assert.Throws<ArgumentNullException>(() => new SqlNonQueryAdapter<int>("test_add_card", id => Card(id, "x")).IsTrue(1));
        }
    }
}
