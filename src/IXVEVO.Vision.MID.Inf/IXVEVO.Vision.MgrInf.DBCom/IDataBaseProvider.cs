using System.Collections.Generic;
using System.Data;

namespace IXVEVO.Vision.MgrInf.DBCom
{
    /// <summary>
    /// @CODE: CT46B 
    /// @FUNCTION: data wiht database interface class: DatabaseProvider will impleemnt the interface
    /// @CLASS: IDataBaseProvider
    /// @DATETIME: Oct-03-2011
    /// </summary>
    public interface IDataBaseProvider
    {
        /// <summary>
        /// @function: RetrieveData from DB with generic return
        /// @func class: DataBaseProvider
        /// @datetime: Oct-03-2011
        /// @param query with parameter
        /// @param parameter list 
        /// @return generic type list
        /// @version 1.0.0.1
        /// </summary>
        DataSet RetrieveData(string selectQuery, Dictionary<string, object> parameterDict, bool isStoredProcedure);

        /// <summary>
        /// @function: GetSingleValueData for a onlt data value
        /// @func class: DataBaseProvider
        /// @datetime: Oct-03-2011
        /// @param query with parameter
        /// @param parameter list with LIKE option 
        /// @return Data value
        /// @version 1.0.0.1
        /// </summary>
        object GetSingleValueData(string queryWithParameter, Dictionary<string, object> parameterDict, bool isStoredProcedure);

        /// <summary>
        /// @function: GetTableColumns from database specified table
        /// @func class: DataBaseProvider
        /// @datetime: Oct-03-2011
        /// @param database table name
        /// @return DataColumns list
        /// @version 1.0.0.1
        /// </summary>
        List<DataColumn> GetTableColumns(string tableName);

        /// <summary>
        /// @function: Insert data to DB
        /// @func class: DataBaseProvider
        /// @datetime: Oct-03-2011
        /// @param query 
        /// @param Data parameter
        /// @param bool is stored procedure
        /// @return bool
        /// @version 1.0.0.1
        /// </summary>
        bool InsertData(string insertQuery, Dictionary<string, object> parameterDict, bool isStoredProcedure);

        /// <summary>
        /// @function: Update data in DB
        /// @func class: DataBaseProvider
        /// @datetime: Oct-03-2011
        /// @param query 
        /// @param Data parameter
        /// @param bool is stored procedure
        /// @return bool
        /// @version 1.0.0.1
        /// </summary>
        bool UpdateData(string updateQuery, Dictionary<string, object> parameterDict, bool isStoredProcedure);

        /// <summary>
        /// @function: Delete data in DB
        /// @func class: DataBaseProvider
        /// @datetime: Oct-03-2011
        /// @param query 
        /// @param Data parameter
        /// @param bool is stored procedure
        /// @return bool
        /// @version 1.0.0.1
        /// </summary>
        bool DeleteData(string deleteQuery, Dictionary<string, object> parameterDict, bool isStoredProcedure);
    }
}
