/*
 * Tests DataBaseProvider and DBUtility against the live database behind the VisionDB connection
 * string. The static constructor creates the TestItem table, the AddTestItem procedure and the
 * EntityList row once, then caches the entity. The instance constructor runs before each test: it
 * reinstalls the provider and resets the table to camera 1, lens 5 and cable 10, the rows every
 * assertion counts on. Tests check returned rows, typed objects and the code left in
 * DBUtility.ResultItem after a failure. Parallel runs are off because all tests share this table
 * and DBUtility's provider.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using IXVEVO.Vision.MgrInf.DBCom;
using MySqlConnector;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IXVEVO.Vision.MgrInf.DBCom.Tests
{
    /// <summary>
    /// Property names equal TestItem's columns so the typed readers can fill them by name.
    /// </summary>
    public class Item
    {
        public int ItemID { get; set; }

        public string ItemName { get; set; }

        public int Amount { get; set; }
    }

    /// <summary>
    /// The member values equal the seeded Amount values 1, 5 and 10, so each INT read into the enum
    /// lands on a named member.
    /// </summary>
    public enum Quantity { One = 1, Five = 5, Ten = 10 }

    // A nullable and an enum property, filled from INT columns
    public class Stock
    {
        /// <summary>
        /// Nullable, to check that an INT column converts into int?.
        /// </summary>
        public int? ItemID { get; set; }

        public Quantity Amount { get; set; }
    }

    // Every test goes through DataBaseProvider on the MariaDB database that .ci/run starts
    public class DBUtilityTests
    {
        /// <summary>
        /// A single provider is shared by every test.
        /// </summary>
        static DataBaseProvider provider = new DataBaseProvider(MySqlConnectorFactory.Instance, "VisionDB");

        static Entity entity = null;

        // The table, its procedure and its EntityList row are made once; the rows are reset for each test
        static DBUtilityTests()
        {
            // Create If Not Exists and Create Or Replace let this setup run again on a database
            // that already has them.
            provider.InsertData("Create Table If Not Exists TestItem (ItemID INT AUTO_INCREMENT PRIMARY KEY, ItemName VARCHAR(50), Amount INT)", null, false);
            provider.InsertData("Create Or Replace Procedure AddTestItem(IN pName VARCHAR(50), IN pAmount INT) Insert Into TestItem (ItemName, Amount) Values (pName, pAmount)", null, false);
            provider.InsertData("Insert Into EntityList (EntityName, TableName, IsTable) Select 'TestItem', 'TestItem', TRUE From DUAL Where Not Exists (Select 1 From EntityList Where EntityName = 'TestItem')", null, false);
            // Set before GetEntityFromName, which reads EntityList through the provider.
            DBUtility.SetDBProvider(provider);
            entity = DBUtility.GetEntityFromName("TestItem");
        }

        /// <summary>
        /// ErrorWithoutProviderIsLoggedAndKept sets the provider to null, so each test sets it
        /// again here.
        /// </summary>
        public DBUtilityTests()
        {
            DBUtility.SetDBProvider(provider);
            // IDs keep growing across runs because of AUTO_INCREMENT, so tests compare names and
            // amounts, not ID values.
            provider.DeleteData("Delete From TestItem", null, false);
            provider.InsertData("Insert Into TestItem (ItemName, Amount) Values ('camera', 1), ('lens', 5), ('cable', 10)", null, false);
        }

        /// <summary>
        /// Sorting makes the comparisons independent of the order the database returns rows in.
        /// </summary>
        static List<string> Names(List<DataRow> rows)
        {
            return rows.Select(r => r["ItemName"].ToString()).OrderBy(n => n).ToList();
        }

        static List<string> Search(string column, object value)
        {
            return Names(DBUtility.GetEntityDataFromDB(entity, new Dictionary<string, object> { { column, value } }, false));
        }

        [Fact]
        public void ConnectionStringByKey()
        {
            Assert.Contains("Database=VisionDB", DBConnection.GetConnectionString("VisionDB"));
            Assert.Null(DBConnection.GetConnectionString("NoSuchKey"));
        }

        [Fact]
        public void ProviderRunsSqlWithParameters()
        {
            // CreateCommand turns the null into DBNull.Value, so lens's Amount becomes SQL NULL
            // and reads back as DBNull.Value.
            Dictionary<string, object> parms = new Dictionary<string, object> { { "@ItemName", "lens" }, { "@Amount", null } };
            Assert.True(provider.UpdateData("Update TestItem Set Amount = @Amount Where ItemName = @ItemName", parms, false));
            Assert.Equal(DBNull.Value, provider.GetSingleValueData("Select Amount From TestItem Where ItemName = @ItemName", parms, false));
            Assert.True(provider.DeleteData("Delete From TestItem Where ItemName = @ItemName", parms, false));
            // Deleting lens leaves camera and cable.
            Assert.Equal(2, provider.RetrieveData("Select * From TestItem", null, false).Tables[0].Rows.Count);
            // GetTableColumns runs "Where 1=0", which returns the schema with no rows, in table
            // order.
            Assert.Equal(new[] { "ItemID", "ItemName", "Amount" }, provider.GetTableColumns("TestItem").Select(c => c.ColumnName));
            // Database errors come back as null or false instead of being thrown.
            Assert.Null(provider.RetrieveData("Select * From NoSuchTable", null, false));
            Assert.False(provider.InsertData("Insert Into NoSuchTable Values (1)", null, false));
        }

        [Fact]
        public void EntityCatalogue()
        {
            Assert.Contains(DBUtility.GetEntityList(), e => e.EntityName == "TestItem" && e.TableName == "TestItem" && e.IsTable);
            // GetEntityNames is keyed by EntityID.
            Assert.Equal("TestItem", DBUtility.GetEntityNames()[entity.EntityID]);
            Assert.Null(DBUtility.GetEntityFromName("NoSuchEntity"));
            // An unknown entity name gives null and leaves code 900000.
            Assert.Equal(900000, DBUtility.ResultItem.Code);
        }

        [Fact]
        public void EntityColumns()
        {
            List<DataColumn> columns = DBUtility.GetEntityColumns(entity.EntityID);
            // Column types come back as CLR type names: INT is Int32 and VARCHAR is String.
            Assert.Equal(new[] { "ItemID:Int32", "ItemName:String", "Amount:Int32" }, columns.Select(c => c.ColumnName + ":" + c.DataType.Name));
            Assert.Equal(3, DBUtility.GetEntityColumnsFromDB(entity).Count);
        }

        [Fact]
        public void RowsOfAQuery()
        {
            // Amount > 1 keeps lens (5) and cable (10).
            List<DataRow> rows = DBUtility.GetDataRowsFromDB("Select * From TestItem Where Amount > @Amount", new Dictionary<string, object> { { "@Amount", 1 } }, false);
            Assert.Equal(new[] { "cable", "lens" }, Names(rows));
        }

        [Fact]
        public void SearchEntityDataWithOperators()
        {
            // Each operator prefix in the value picks the comparison, for example ">=5" gives lens
            // and cable, "<>5" gives camera and cable, and "CONTAINS ab" gives only cable.
            Assert.Equal(new[] { "lens" }, Search("ItemName", "lens"));
            Assert.Equal(new[] { "cable", "lens" }, Search("Amount", ">=5"));
            Assert.Equal(new[] { "camera" }, Search("Amount", "<5"));
            Assert.Equal(new[] { "cable", "camera" }, Search("Amount", "<>5"));
            Assert.Equal(new[] { "cable", "camera" }, Search("ItemName", "LIKE%ca%"));
            Assert.Equal(new[] { "lens" }, Search("ItemName", "NOT LIKE%ca%"));
            Assert.Equal(new[] { "cable", "camera" }, Search("ItemName", "LIKE %ca%"));
            Assert.Equal(new[] { "cable", "camera" }, Search("Amount", "IN (1, 10)"));
            Assert.Equal(new[] { "cable" }, Search("ItemName", "CONTAINS ab"));
            // "inlet" begins with "in", and the search must still match it as a plain value, not
            // read it as an IN list.
            provider.InsertData("Insert Into TestItem (ItemName, Amount) Values ('inlet', 2)", null, false);
            Assert.Equal(new[] { "inlet" }, Search("ItemName", "inlet"));
        }

        [Fact]
        public void SearchUnknownColumnGivesNoRowsAndCode()
        {
            // An unknown column yields an empty list and code 918005, not an exception.
            Assert.Empty(Search("NoSuchColumn", 1));
            Assert.Equal(918005, DBUtility.ResultItem.Code);
        }

        [Fact]
        public void TypedQuery()
        {
            List<Item> items = DBUtility.GetDataFromDB<Item>("Select * From TestItem Where ItemName = @ItemName", new Dictionary<string, object> { { "@ItemName", "cable" } }, false);
            Assert.Equal(10, Assert.Single(items).Amount);
            // ItemID is filled from the AUTO_INCREMENT column, so it is positive.
            Assert.True(items[0].ItemID > 0);
            // Amount 10 maps to Quantity.Ten.
            Assert.Equal(Quantity.Ten, Assert.Single(DBUtility.GetDataFromDB<Stock>("Select * From TestItem Where ItemName = 'cable'", null, false)).Amount);
        }

        [Fact]
        public void RowsToObjects()
        {
            // A null filter returns all three rows.
            List<Item> items = DBUtility.GetInstanceDataFromDataRow<Item>(DBUtility.GetEntityDataFromDB(entity, null, false));
            Assert.Equal(new[] { "cable:10", "camera:1", "lens:5" }, items.Select(i => i.ItemName + ":" + i.Amount).OrderBy(s => s));
            List<Stock> stocks = DBUtility.GetInstanceDataFromDataRow<Stock>(DBUtility.GetEntityDataFromDB(entity, null, false));
            // ItemID is int?, so a null ItemID would fail the lifted > comparison and drop out.
            Assert.Equal(new[] { Quantity.One, Quantity.Five, Quantity.Ten }, stocks.Where(s => s.ItemID > 0).Select(s => s.Amount).OrderBy(a => a));
        }

        [Fact]
        public void SaveEntityRowsInsertLeavesSearchColumnsOutAndUpdateUsesThem()
        {
            DataTable table = new DataTable();
            table.Columns.Add("ItemID", typeof(int));
            table.Columns.Add("ItemName", typeof(string));
            table.Columns.Add("Amount", typeof(int));
            // ItemID 1 is given, but because ItemID is the key column the insert leaves it out, so
            // the stored ID is not 1.
            table.Rows.Add(1, "tripod", 3);
            Assert.True(DBUtility.SaveEntityDataToDB(entity, new List<DataRow> { table.Rows[0] }, new List<string> { "ItemID" }, "insert", false));
            Assert.NotEqual(1, DBUtility.GetDataFromDB<Item>("Select * From TestItem Where ItemName = 'tripod'", null, false).Single().ItemID);

            List<DataRow> rows = DBUtility.GetEntityDataFromDB(entity, new Dictionary<string, object> { { "ItemName", "lens" } }, false);
            rows[0]["Amount"] = 7;
            // The update finds its row by ItemID; cable still reading 10 shows that no other row
            // changed.
            Assert.True(DBUtility.SaveEntityDataToDB(entity, rows, new List<string> { "ItemID" }, "update", false));
            Assert.Equal(7, provider.GetSingleValueData("Select Amount From TestItem Where ItemName = 'lens'", null, false));
            Assert.Equal(10, provider.GetSingleValueData("Select Amount From TestItem Where ItemName = 'cable'", null, false));
        }

        [Fact]
        public void SaveEntityRowsRejectsBadInput()
        {
            List<DataRow> rows = DBUtility.GetEntityDataFromDB(entity, null, false);
            // A key column missing from the rows gives 918014, and a mode other than insert or
            // update gives 918010.
            Assert.False(DBUtility.SaveEntityDataToDB(entity, rows, new List<string> { "NoSuchColumn" }, "update", false));
            Assert.Equal(918014, DBUtility.ResultItem.Code);
            Assert.False(DBUtility.SaveEntityDataToDB(entity, rows, new List<string> { "ItemID" }, "upsert", false));
            Assert.Equal(918010, DBUtility.ResultItem.Code);

            // The search column must be among the row's columns, else the update has no Where
            DataTable table = new DataTable();
            // The row has no ItemID; the final Search shows Amount 9 was never written.
            table.Columns.Add("Amount", typeof(int));
            table.Rows.Add(9);
            Assert.False(DBUtility.SaveEntityDataToDB(entity, new List<DataRow> { table.Rows[0] }, new List<string> { "ItemID" }, "update", false));
            Assert.Equal(918014, DBUtility.ResultItem.Code);
            Assert.Equal(new[] { "cable", "lens" }, Search("Amount", ">=5"));
        }

        [Fact]
        public void RemoveEntityRows()
        {
            // Only lens is removed.
            Assert.True(DBUtility.RemoveEntityDataFromDB(entity, new Dictionary<string, object> { { "ItemName", "lens" } }, false));
            Assert.Equal(new[] { "cable", "camera" }, Names(DBUtility.GetEntityDataFromDB(entity, null, false)));
            // An empty filter is refused with 918015 instead of deleting every row.
            Assert.False(DBUtility.RemoveEntityDataFromDB(entity, new Dictionary<string, object>(), false));
            Assert.Equal(918015, DBUtility.ResultItem.Code);
            // An unknown filter column gives 918018.
            Assert.False(DBUtility.RemoveEntityDataFromDB(entity, new Dictionary<string, object> { { "NoSuchColumn", 1 } }, false));
            Assert.Equal(918018, DBUtility.ResultItem.Code);
        }

        [Fact]
        public void SaveByQueryAndStoredProcedure()
        {
            // Camera's Amount becomes 2, so with the procedure's filter (4) all four rows pass
            // ">=2".
            Assert.True(DBUtility.SaveDataToDB("Update TestItem Set Amount = @Amount Where ItemName = @ItemName", new Dictionary<string, object> { { "@Amount", 2 }, { "@ItemName", "camera" } }, false, "update"));
            // True runs AddTestItem as a stored procedure, with the parameters named after its IN
            // arguments.
            Assert.True(DBUtility.SaveDataToDB("AddTestItem", new Dictionary<string, object> { { "@pName", "filter" }, { "@pAmount", 4 } }, true, "insert"));
            Assert.Equal(new[] { "cable", "camera", "filter", "lens" }, Search("Amount", ">=2"));
        }

        [Fact]
        public void ErrorWithoutProviderIsLoggedAndKept()
        {
            // LoggerEngine writes to Console.Error, so standard error is captured to read the
            // logged line.
            StringWriter errors = new StringWriter();
            TextWriter standardError = Console.Error;
            Console.SetError(errors);
            DBUtility.SetDBProvider(null);
            try
            {
                Assert.Empty(DBUtility.GetDataFromDB<Item>("Select * From TestItem", null, false));
            }
            finally
            {
                // Restored in finally so a failing assert still leaves standard error intact for
                // later tests.
                Console.SetError(standardError);
            }
            Assert.Equal(918001, DBUtility.ResultItem.Code);
            // The line holds the code followed by the message, in the order LoggerEngine writes
            // them.
            Assert.Contains("918001 Couldn't get data from Database. Please set Database Provider first", errors.ToString());
        }
    }
}
