using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data;
using IXVEVO.Vision.Utils.Logging;

namespace IXVEVO.Vision.MgrInf.DBCom
{
    /// <summary>
    /// @CODE: CT46B 
    /// @FUNCTION: data with database through an ADO.NET provider factory
    /// @CLASS: DataBaseProvider
    /// </summary>
    public class DataBaseProvider : IDataBaseProvider
    {
        static ILogger logger = new LoggerEngine("IXVEVO.Vision.MgrInf.DBCom.DataBaseProvider");

        private DbProviderFactory _factory = null;

        private string _connectionString = "";

        /// <summary>
        /// @function: DataBaseProvider with the provider factory and the connection's key name
        /// @func class: DataBaseProvider
        /// @param provider factory
        /// @param database key name in the configuration
        /// @version 1.0.0.1
        /// </summary>
        public DataBaseProvider(DbProviderFactory factory, string dbKeyName)
        {
            _factory = factory;
            // The connection string is read once here, so a later change to the configuration is
            // not seen by this instance.
            _connectionString = DBConnection.GetConnectionString(dbKeyName);
        }

        /// <summary>
        /// @function: open a connection and create its command with the parameters
        /// @func class: DataBaseProvider
        /// @return DbCommand
        /// @version 1.0.0.1
        /// </summary>
        private DbCommand CreateCommand(string query, Dictionary<string, object> parameterDict, bool isStoredProcedure)
        {
            // Each call opens its own connection, and the caller owns it through
            // command.Connection. Every public method here disposes it that way.
            DbConnection connection = _factory.CreateConnection();
            connection.ConnectionString = _connectionString;
            connection.Open();
            DbCommand command = connection.CreateCommand();
            command.CommandText = query;
            command.CommandType = isStoredProcedure ? CommandType.StoredProcedure : CommandType.Text;
            if (parameterDict != null)
            {
                foreach (string key in parameterDict.Keys)
                {
                    DbParameter parameter = command.CreateParameter();
                    parameter.ParameterName = key;
                    // ADO.NET does not send a null Value as SQL NULL, so null becomes
                    // DBNull.Value. Keys are used verbatim as parameter names, e.g. "@ItemName".
                    parameter.Value = parameterDict[key] ?? DBNull.Value;
                    command.Parameters.Add(parameter);
                }
            }
            return command;
        }

        /// <summary>
        /// @function: RetrieveData from DB into a DataSet
        /// @func class: DataBaseProvider
        /// @return DataSet, null on a database error
        /// @version 1.0.0.1
        /// </summary>
        public DataSet RetrieveData(string selectQuery, Dictionary<string, object> parameterDict, bool isStoredProcedure)
        {
            DataSet dataSet = new DataSet();
            try
            {
                // The stacked usings dispose the reader first, then the connection, then the
                // command.
                using (DbCommand command = CreateCommand(selectQuery, parameterDict, isStoredProcedure))
                using (DbConnection connection = command.Connection)
                using (DbDataReader reader = command.ExecuteReader())
                {
                    // The first result set becomes Tables[0], named "Table". GetTableColumns reads
                    // it by that position.
                    dataSet.Load(reader, LoadOption.OverwriteChanges, "Table");
                }
            }
            catch (Exception ex)
            {
                // The offsets 24, 25 and 26 tell retrieve, single-value and execute failures apart
                // in the log.
                logger.Error(900000 + RtnCIMDBCmn.Code + 24, "Couldn't retrieve data from Database due to " + ex.Message, 0);
                // Any failure, a failed Open included, is logged and turned into null. Every
                // caller must check for null before reading Tables[0].
                return null;
            }
            return dataSet;
        }

        /// <summary>
        /// @function: GetSingleValueData, the first value of the result
        /// @func class: DataBaseProvider
        /// @return Data value, null on a database error
        /// @version 1.0.0.1
        /// </summary>
        public object GetSingleValueData(string queryWithParameter, Dictionary<string, object> parameterDict, bool isStoredProcedure)
        {
            object value = null;
            try
            {
                using (DbCommand command = CreateCommand(queryWithParameter, parameterDict, isStoredProcedure))
                using (DbConnection connection = command.Connection)
                {
                    value = command.ExecuteScalar();
                }
            }
            catch (Exception ex)
            {
                // Null here means either an error or a query that returned no rows. A SQL NULL
                // comes back as DBNull.Value instead.
                logger.Error(900000 + RtnCIMDBCmn.Code + 25, "Couldn't get single value from Database due to " + ex.Message, 0);
            }
            return value;
        }

        /// <summary>
        /// @function: GetTableColumns from database specified table
        /// @func class: DataBaseProvider
        /// @return DataColumns list
        /// @version 1.0.0.1
        /// </summary>
        public List<DataColumn> GetTableColumns(string tableName)
        {
            List<DataColumn> dataColumns = new List<DataColumn>();
            // Where 1=0 returns the column schema without any rows. On error the list is empty, so
            // callers cannot tell a failed lookup from an empty result.
            DataSet dataSet = RetrieveData("Select * From " + tableName + " Where 1=0", null, false);
            if (dataSet == null)
            {
                return dataColumns;
            }
            foreach (DataColumn dataColumn in dataSet.Tables[0].Columns)
            {
                dataColumns.Add(dataColumn);
            }
            return dataColumns;
        }

        /// <summary>
        /// @function: Insert data to DB
        /// @func class: DataBaseProvider
        /// @return bool
        /// @version 1.0.0.1
        /// </summary>
        public bool InsertData(string insertQuery, Dictionary<string, object> parameterDict, bool isStoredProcedure)
        {
            return ExecuteData(insertQuery, parameterDict, isStoredProcedure);
        }

        /// <summary>
        /// @function: Update data in DB
        /// @func class: DataBaseProvider
        /// @return bool
        /// @version 1.0.0.1
        /// </summary>
        public bool UpdateData(string updateQuery, Dictionary<string, object> parameterDict, bool isStoredProcedure)
        {
            return ExecuteData(updateQuery, parameterDict, isStoredProcedure);
        }

        /// <summary>
        /// @function: Delete data in DB
        /// @func class: DataBaseProvider
        /// @return bool
        /// @version 1.0.0.1
        /// </summary>
        public bool DeleteData(string deleteQuery, Dictionary<string, object> parameterDict, bool isStoredProcedure)
        {
            return ExecuteData(deleteQuery, parameterDict, isStoredProcedure);
        }

        /// <summary>
        /// @function: run a statement that returns no rows
        /// @func class: DataBaseProvider
        /// @return bool, true when the statement ran
        /// @version 1.0.0.1
        /// </summary>
        private bool ExecuteData(string query, Dictionary<string, object> parameterDict, bool isStoredProcedure)
        {
            try
            {
                using (DbCommand command = CreateCommand(query, parameterDict, isStoredProcedure))
                using (DbConnection connection = command.Connection)
                {
                    // The affected-row count is dropped. True means only that nothing threw, so a
                    // Where that matches no row still returns true.
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                logger.Error(900000 + RtnCIMDBCmn.Code + 26, "Couldn't save data in Database due to " + ex.Message, 0);
                return false;
            }
            return true;
        }
    }
}
