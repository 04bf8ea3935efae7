/*
 * Runs SQL through one IDataBaseProvider kept in a static field. SetDBProvider must be called
 * before any data method; until then each method logs an error and returns an empty list, null or
 * false. Entity metadata is read from the EntityList table by GetDataFromDB, which copies row
 * values onto object properties by reflection. An entity's table name leads to
 * GetEntityColumnsFromDB, and that column list is used to check field names and convert values
 * when select, insert, update and delete statements are built with @-named parameters. Errors are
 * not thrown: the logger's result is stored in ResultItem, which keeps the last error and is never
 * cleared on success.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using IXVEVO.Vision.Utils.Logging;

namespace IXVEVO.Vision.MgrInf.DBCom
{
    public static class DBUtility
    {
        /// <summary>
        /// Prefixes that GetEntityDataFromDB looks for at the start of a search value. They are
        /// tried in array order and the first match wins, so the two-character forms must come
        /// before "&gt;" and "&lt;"; otherwise "&gt;=5" would match "&gt;" and leave "=5" as the
        /// value.
        /// </summary>
        static string[] dbOperators = new string[] { ">=", "<=", "<>", ">", "<", "IN", "LIKE", "NOT LIKE", "CONTAINS" };

        /// <summary>
        /// Each Error call returns a LogItem, and the failure paths store it in ResultItem.
        /// </summary>
        static ILogger logger = new LoggerEngine("IXVEVO.Vision.MgrInf.DBCom.DBUtility");

        /// <summary>
        /// Shared by every method and replaced by each SetDBProvider call, so the whole process
        /// uses one provider at a time.
        /// </summary>
        private static IDataBaseProvider _dbProvider = null;

        /// <summary>
        /// Holds the most recent failure from any method; a successful call leaves the old value in
        /// place.
        /// </summary>
        public static LogItem ResultItem { get; private set; }

        /// <summary>
        /// @function: Set Database Provider
        /// @func class: DBUtility
        /// @datetime: Oct-03-2011
        /// @param database provider
        /// @return null
        /// @version 1.0.0.1
        /// </summary>
        public static void SetDBProvider(IDataBaseProvider dbProvider)
        {
            // There is no null check here; passing null sends later calls down their "set Database
            // Provider first" path.
            _dbProvider = dbProvider;
        }

        #region Track all entities from database
        /// <summary>
        /// @function: get entity list from database
        /// @func class: DBUtility
        /// @datetime: Oct-03-2011
        /// @return List<Entity>
        /// @version 1.0.0.1
        /// </summary>
        public static List<Entity> GetEntityList()
        {
            // This empty list is replaced by the result of GetDataFromDB below.
            List<Entity> entityList = new List<Entity>();
            // Get the entity list
            string query = "Select * from EntityList Where EntityID > @EntityID";
            Dictionary<string, object> parmDict = new Dictionary<string, object>();
            // Because the filter is EntityID > 0, entries with an ID of zero or less never reach
            // any of the entity lookups.
            parmDict.Add("@EntityID", 0);
            // Each row is mapped onto Entity properties by column name; if there are no rows or no
            // provider, the list comes back empty and the error is in ResultItem.
            entityList = GetDataFromDB<Entity>(query, parmDict, false);

            return entityList;
        }

        /// <summary>
        /// @function: get entity names from database
        /// @func class: DBUtility
        /// @datetime: Oct-03-2011
        /// @return Dictionary<int, string>
        /// @version 1.0.0.1
        /// </summary>
        public static Dictionary<int, string> GetEntityNames()
        {
            Dictionary<int, string> entityNames = new Dictionary<int, string>();
            // Get the entity list
            List<Entity> entityList = GetEntityList();
            // An empty entity list logs the error and returns an empty dictionary rather than
            // null.
            if (entityList == null || entityList.Count == 0)
            {
                ResultItem = logger.Error(900000, "Couldn't get entity names from Database", 0);
                return entityNames;
            }
            foreach (Entity item in entityList)
            {
                // Dictionary.Add throws ArgumentException if two rows share an EntityID.
                entityNames.Add(item.EntityID, item.EntityName);
            }
            return entityNames;
        }

        /// <summary>
        /// @function: get entity columns from a table under the entity
        /// @func class: DBUtility
        /// @datetime: Dec-13-2011
        /// @param Entity ID
        /// @return <List<DataColumn>>
        /// @version 1.0.0.1
        /// </summary>
        public static List<DataColumn> GetEntityColumns(int entityID)
        {
            List<DataColumn> dataColums = new List<DataColumn>();
            // Get the entity list
            List<Entity> entityList = GetEntityList();
            if (entityList == null || entityList.Count == 0)
            {
                ResultItem = logger.Error(900000, "Couldn't get the entity columns from Database for the entity ID " + entityID.ToString(), 0);
                return dataColums;
            }

            // Find returns the first entity with this ID and a non-blank TableName, or null. Null
            // makes GetEntityColumnsFromDB log an invalid item and return an empty list; for
            // example, ID 7 with a TableName of "  " gives an empty result.
            return GetEntityColumnsFromDB(entityList.Find(x => x.EntityID == entityID && (x.TableName != null && x.TableName.Trim().Length > 0)));
        }

        /// <summary>
        /// @function: get entity details from database
        /// @func class: DBUtility
        /// @datetime: Oct-03-2011
        /// @para "entityName"
        /// @return Entity
        /// @version 1.0.0.1
        /// </summary>
        public static Entity GetEntityFromName(string entityName)
        {
            Entity entity = null;
            // Get the entity list
            List<Entity> entityList = GetEntityList();
            if (entityList == null || entityList.Count == 0)
            {
                ResultItem = logger.Error(900000, "Couldn't get the entity name from Database for the entity " + entityName, 0);
                return entity;
            }

            // The name comparison is exact and case-sensitive.
            entity = entityList.FirstOrDefault(x => x.EntityName == entityName);
            // This branch only adds a log entry; the method returns the same entity value whether
            // or not it runs.
            if (entityName == null || entityName.Trim().Length == 0 || (entity == null || entity.EntityID <= 0))
            {
                ResultItem = logger.Error(900000, "Couldn't get the entity name from Database for the invalid entity name : " + entityName, 0);
                return entity;
            }
            
            return entity;
        }

        /// <summary>
        /// Get Data Rows from DB
        /// </summary>
        /// <param name="query"></param>
        /// <param name="parameterDict"></param>
        /// <param name="isStoredProcedure"></param>
        /// <returns></returns>
        public static List<DataRow> GetDataRowsFromDB(string query, Dictionary<string, object> parameterDict, bool isStoredProcedure)
        {
            List<DataRow> drList = new List<DataRow>();

            // Without a provider the method returns an empty list and logs the error.
            if (_dbProvider == null)
            {
                ResultItem = logger.Error(900000, "Couldn't get data row from Database. Please set Database Provider first", 0);
                return drList;
            }
            // Get data
            DataSet datSet = _dbProvider.RetrieveData(query, parameterDict, isStoredProcedure);
            // Only the first table is read. A null or empty DataSet returns an empty list without
            // setting ResultItem.
            if (datSet == null || datSet.Tables == null || datSet.Tables.Count == 0)
            {
                return drList;
            }
            // The rows stay attached to their DataTable, so callers can still read
            // row.Table.Columns, as SaveEntityDataToDB and GetInstanceDataFromDataRow do.
            foreach (DataRow dRow in datSet.Tables[0].Rows)
            {
                drList.Add(dRow);
            }
           
            return drList;
        }

        /// <summary>
        /// @function: get entity columns details from database
        /// @func class: DBUtility
        /// @datetime: Oct-03-2011
        /// @param Entity
        /// @return <List<DataColumn>
        /// @version 1.0.0.1
        /// </summary>
        public static List<DataColumn> GetEntityColumnsFromDB(Entity item)
        {
            List<DataColumn> dataColumns = new List<DataColumn>();
            // A null entity or a blank table name is rejected before the provider is checked.
            if (item == null || (item.TableName == null || item.TableName.Trim().Length == 0))
            {
                ResultItem = logger.Error(900000, "Couldn't get entity columns from Database due to invalid entity item", 0);
                return dataColumns;
            }
            // The provider receives the trimmed table name.
            string tableName = item.TableName.Trim();
            if (_dbProvider == null)
            {
                ResultItem = logger.Error(900000, "Couldn't get entity columns from Database for the entity " + item.EntityName + ". Please set Database Provider first", 0);
                return dataColumns;
            }
            // The provider's list is returned unchanged, and callers test it for null as well as
            // for empty.
            dataColumns = _dbProvider.GetTableColumns(tableName);
            return dataColumns;
        }
        #endregion

        /// <summary>
        /// Get Data row list from database
        /// </summary>
        /// <param name="entityName"></param>
        /// <param name="parmDict"></param>
        /// <param name="isStoredProcedure"></param>
        /// <returns></returns>
        private static List<DataRow> GetDataRowListFromDB(string entityName, Dictionary<string, object> parmDict, bool isStoredProcedure)
        {
            // Starts as null, so this method returns null on failure, unlike the public methods,
            // which return empty lists.
            List<DataRow> dataRows = null;
            Entity entity = GetEntityFromName(entityName);

            if (entity == null)
            {
                ResultItem = logger.Error(900000, "Couldn't get data row from Database for the entity " + entityName, 0);
                return dataRows;
            }
            
            // The name lookup and the column check are left to GetEntityDataFromDB.
            dataRows = GetEntityDataFromDB(entity, parmDict, isStoredProcedure);
            return dataRows;
        }
        
        #region Data With Database
        /// <summary>
        /// @function: get data from database with "SELECT" query
        /// @func class: DBUtility
        /// @datetime: Oct-03-2011
        /// @para1: Database enitity, search data 
        /// @return DataRows
        /// </summary>
        public static List<DataRow> GetEntityDataFromDB(Entity entity, Dictionary<string, object> searchFieldDict, bool isStoredProcedure)
        {
            string query = "";
            string condition = "";
            // The entity must not be null: its TableName is read here before any check.
            string dbObjectName = entity.TableName;
            string dbOperator = "";
            object fieldValue = "";

            List<DataRow> dataRows = new List<DataRow>();
            Dictionary<string, object> parmDict = new Dictionary<string, object>();
            if (_dbProvider == null)
            {
                // Error codes are 900000 plus RtnCIMDBCmn.Code (18000) plus a per-site offset;
                // here that is 918007.
                ResultItem = logger.Error(900000 + RtnCIMDBCmn.Code + 7, "Couldn't get entity data from Database. Please set Database Provider first", 0);
                return dataRows;
            }

            // The columns serve two purposes: they check each search key, and they supply the
            // DataType that Convert.ChangeType uses below.
            List<DataColumn> dataColumns = GetEntityColumnsFromDB(entity);
            DataColumn dataColumn = null;
            
            if(dataColumns == null || dataColumns.Count == 0)
            {
                ResultItem = logger.Error(900000 + RtnCIMDBCmn.Code + 6, "Couldn't get entity data from Database due to invalid database data", 0);
                return dataRows;
            }

            // Query it from database
            DataSet datSet = null;
            if (searchFieldDict != null && searchFieldDict.Count > 0)
            {
                foreach (string key in searchFieldDict.Keys)
                {
                    // Keys match column names case-insensitively, so "qty" is accepted for a
                    // column named "Qty".
                    if (!dataColumns.Exists(x => x.ColumnName.ToLower() == key.ToLower()))
                    {
                        ResultItem = logger.Error(900000 + RtnCIMDBCmn.Code + 5, "Couldn't get entity data from Database due to invalid search data", 0);
                        return dataRows;
                    }
                    
                    // First cannot throw here because Exists has just confirmed a match.
                    dataColumn = dataColumns.First(x => x.ColumnName.ToLower() == key.ToLower());

                    // "=" is used when the value is null or starts with none of the known
                    // operators.
                    dbOperator = "=";
                    fieldValue = searchFieldDict[key];
                    if (fieldValue != null)
                    {
                        for (int i = 0; i < dbOperators.Length; i++)
                        {
                            // A word operator (IN, LIKE ...) must be followed by a character that is no letter
                            if (fieldValue.ToString().ToUpper().StartsWith(dbOperators[i])
                                && (!char.IsLetter(dbOperators[i][0]) || (fieldValue.ToString().Length > dbOperators[i].Length && !char.IsLetter(fieldValue.ToString()[dbOperators[i].Length]))))
                            {
                                dbOperator = dbOperators[i];
                                // The operator is removed from the value. For example, "&gt;= 10"
                                // gives operator "&gt;=" and value "10", and "like ab%" gives
                                // "LIKE" and "ab%", because the match uses ToUpper while Substring
                                // uses the original text.
                                fieldValue = fieldValue.ToString().Substring(dbOperator.Length).TrimStart();
                                break;
                            }
                        }
                    }

                    if (dbOperator == "IN")
                    {
                        // For example, "(1, 2,3)" has its parentheses trimmed and is split into
                        // "1", " 2" and "3". Each piece is trimmed, converted to the column type
                        // and bound as @Key_0, @Key_1 and @Key_2, producing "Key IN
                        // (@Key_0,@Key_1,@Key_2) AND ".
                        string[] inValues = fieldValue.ToString().Trim().TrimStart('(').TrimEnd(')').Split(',');
                        string inParameters = "";
                        for (int i = 0; i < inValues.Length; i++)
                        {
                            inParameters = inParameters + "@" + key + "_" + i + ",";
                            parmDict.Add("@" + key + "_" + i, Convert.ChangeType(inValues[i].Trim(), dataColumn.DataType));
                        }
                        condition += key + " IN (" + inParameters.TrimEnd(',') + ") AND ";
                        // An IN condition already has its parameters, so the single-parameter code
                        // below is skipped.
                        continue;
                    }
                    if (dbOperator == "CONTAINS")
                    {
                        dbOperator = "LIKE";
                        // CONTAINS is sent as LIKE with wildcards on both sides, so "CONTAINS ab"
                        // becomes LIKE "%ab%".
                        fieldValue = "%" + fieldValue + "%";
                    }

                    // Every condition ends in " AND " (five characters), which is removed once all
                    // keys are processed.
                    condition += key + " " + dbOperator + " @" + key + " AND ";
                    // Blank and null values are bound without conversion, because
                    // Convert.ChangeType throws on an empty string for numeric types.
                    if (fieldValue != null && fieldValue.ToString().Trim().Length > 0)
                        parmDict.Add("@" + key, Convert.ChangeType(fieldValue, dataColumn.DataType));
                    else
                        parmDict.Add("@" + key, fieldValue);
                }
            }
            // For example, "A = @A AND B LIKE @B AND " becomes " Where A = @A AND B LIKE @B"; with
            // no conditions, every row of the table is selected.
            condition = (condition.Length > 5) ? " Where " + condition.Substring(0, condition.Length - 5) : "";
            query = "Select * From " + dbObjectName + condition;

            datSet = _dbProvider.RetrieveData(query, parmDict, isStoredProcedure);
            // The condition variable is reused to list the parameters for the log message, for
            // example "@A=5,@B=%x%,".
            if (datSet == null || datSet.Tables == null || datSet.Tables.Count == 0 || datSet.Tables[0] == null)
            {
                condition = "";
                if (parmDict != null && parmDict.Count > 0)
                {
                    foreach (string key in parmDict.Keys)
                    {

                        condition = condition + key + "=" + (parmDict[key] != null ? parmDict[key] : "") + ",";
                    }
                }

                ResultItem = logger.Error(900000 + RtnCIMDBCmn.Code + 4, "Couldn't get entity data from Database. The query is " + query + ". Paramters are " + condition, 0);
                return dataRows;
            }
            // An empty first table gives an empty list without an error.
            foreach (DataRow dRow in datSet.Tables[0].Rows)
            {
                dataRows.Add(dRow);
            }

            return dataRows;
        }

        /// <summary>
        /// @function: get data from database with "SELECT" query
        /// @func class: DBUtility
        /// @datetime: Oct-03-2011
        /// @para1: Database Enitity/Objects,  Data type: <T>
        /// @para2: search data 
        /// @return List<T>
        /// </summary>
        public static List<T> GetDataFromDB<T>(string query, Dictionary<string, object> parameterDict, bool isStoredProcedure)
        {
            List<T> dataList = new List<T>();
            if (_dbProvider == null)
            {
                ResultItem = logger.Error(900000 + RtnCIMDBCmn.Code + 1, "Couldn't get data from Database. Please set Database Provider first", 0);
                return dataList;
            }

            DataSet datSet = _dbProvider.RetrieveData(query, parameterDict, isStoredProcedure);
            // Unlike GetDataRowsFromDB, a result with no rows is logged here, as code 918002.
            if (datSet == null || datSet.Tables == null || datSet.Tables.Count == 0 || datSet.Tables[0].Rows == null || datSet.Tables[0].Rows.Count == 0)
            {
                ResultItem = logger.Error(900000 + RtnCIMDBCmn.Code + 2, "Couldn't get data from Database due to empty Tables", 0);
                return dataList;
            }

           // Column names are collected once and compared with property names by List.Contains,
           // which is case-sensitive.
           List<string> columnList = new List<string>();
           foreach (DataColumn dC in datSet.Tables[0].Columns)
           {
               columnList.Add(dC.ColumnName);
           }
           
            // Only the public properties of T are considered.
            PropertyInfo[] properties = typeof(T).GetProperties();
            if (properties == null || properties.Length == 0)
            {
                ResultItem = logger.Error(900000 + RtnCIMDBCmn.Code + 3, "Couldn't get data from Database due to empty property data", 0);
                return dataList;
            }
            foreach (DataRow dRow in datSet.Tables[0].Rows)
            {
                try
                {
                    // T needs a parameterless constructor; otherwise Activator throws and the
                    // catch below skips the row.
                    T item = (T)Activator.CreateInstance(typeof(T));

                    foreach (PropertyInfo propertyInfo in properties)
                    {
                        if (columnList.Contains(propertyInfo.Name))
                        {
                            // A nullable type is unwrapped, so an int? property accepts an Int32
                            // cell directly.
                            var type = Nullable.GetUnderlyingType(propertyInfo.PropertyType) ?? propertyInfo.PropertyType;
                            // A DBNull cell never matches the property type and its ToString is
                            // empty, so the property keeps its default value.
                            if (type == dRow[propertyInfo.Name].GetType())
                            {
                                propertyInfo.SetValue(item, dRow[propertyInfo.Name]);
                            }
                            else
                            {
                                if (dRow[propertyInfo.Name] != null && dRow[propertyInfo.Name].ToString().Length > 0)
                                {
                                    // An enum is parsed from the cell's text, either a name or a
                                    // number; any other type goes through Convert.ChangeType, for
                                    // example an Int64 cell into an int property.
                                    propertyInfo.SetValue(item, type.IsEnum ? Enum.Parse(type, dRow[propertyInfo.Name].ToString()) : Convert.ChangeType(dRow[propertyInfo.Name], type));
                                }
                            }
                        }
                    }
                    
                    dataList.Add(item);
                }
                catch (Exception ex)
                {
                    // A row that throws is logged and skipped, and the loop goes on, so the list
                    // can hold fewer items than there were rows.
                    ResultItem = logger.Error(900000 + RtnCIMDBCmn.Code + 8, "Couldn't get data from Database due to " + ex.Message, 0);
                }
            }
            return dataList;
        }

        /// <summary>
        /// @function: Save Data Rows (the next generation function)
        /// @func class: DBUtility
        /// @datetime: Oct-13-2011
        /// @param entitydetails
        /// @param data rows, 
        /// @action - "insert", "update" 
        /// @return: bool result
        /// @version: v 1.0.0
        /// </summary>
        public static bool SaveEntityDataToDB(Entity entity, List<DataRow> savedDataRows, List<string> searchColumns, string action, bool isStoredProcedure)
        {
            // The method returns false until every validation step has passed.
            bool result = false;

            // During validation, true means a check failed. In the save loop the variable is
            // reused to hold the provider's success flag, so there true means that row succeeded.
            bool issue = true;
            string query = "";
            string insertFields = "";
            string values = "";
            string condition = "";

            Dictionary<string, object> dataParmList = new Dictionary<string, object>();

            // The null-conditional operator is used because entity is checked only after the
            // provider check.
            string objectName = entity?.TableName;

            if (_dbProvider == null)
            {
                ResultItem = logger.Error(900000 + RtnCIMDBCmn.Code + 9, "Please set Database Provider first", 0);
                return result;
            }

            // Only the exact lowercase actions "insert" and "update" are accepted; "Update" is
            // rejected.
            if (action == null || entity == null || savedDataRows == null || savedDataRows.Count == 0 || (action != "update" && action != "insert"))
            {
                ResultItem = logger.Error(900000 + RtnCIMDBCmn.Code + 10, "Invalid inputs", 0);
                return result;
            }
            // Get Table Columns
            List<DataColumn> dataColumns = GetEntityColumnsFromDB(entity);

            if (dataColumns == null || dataColumns.Count == 0)
            {
                ResultItem = logger.Error(900000 + RtnCIMDBCmn.Code + 11, "Invalid DB Data", 0);
                return result;
            }

            // Column names are compared case-sensitively here, unlike the key matching in
            // GetEntityDataFromDB.
            List<string> columnList = dataColumns.Select(r => r.ColumnName).ToList();

            if (action == "update")
            {
                // Both search column and data row column list can't be null
                if (searchColumns == null || searchColumns.Count == 0)
                {
                    ResultItem = logger.Error(900000 + RtnCIMDBCmn.Code + 12, "Couldn't get data from Database due to invalid DB Data", 0);
                    return result;
                }
                else
                {
                    // Validation uses only the first row's table; the other rows are assumed to
                    // share its columns.
                    issue = false;
                    // Check data columns
                    foreach (DataColumn dataColumn in savedDataRows[0].Table.Columns)
                    {
                        if (!columnList.Contains(dataColumn.ColumnName))
                        {
                            ResultItem = logger.Error(900000 + RtnCIMDBCmn.Code + 13, "Couldn't get data from Database due to invalid data column " + dataColumn.ColumnName, 0);
                            issue = true;
                            break;
                        }
                    }
                    foreach (string col in searchColumns)
                    {
                        // Each search column must exist both in the database table and in the
                        // rows' table.
                        if (!columnList.Contains(col) || !savedDataRows[0].Table.Columns.Contains(col))
                        {
                            ResultItem = logger.Error(900000 + RtnCIMDBCmn.Code + 14, "Couldn't get data from Database due to invalid data column " + col, 0);
                            issue = true;
                            break;
                        }
                    }
                }
                if (issue)
                {
                    return result;
                }
            }

            // Result starts true and is set to false by any row whose statement fails.
            issue = false;
            result = true;
            // Generate query sql
            foreach (DataRow dataRow in savedDataRows)
            {
                // Each row gets its own statement, so the parameters and clauses are cleared
                // first.
                dataParmList.Clear();
                values = insertFields = condition = "";
                foreach (DataColumn dC in dataRow.Table.Columns)
                {
                    if (action == "insert")
                    {
                        // On insert, search columns are left out of the column and value lists,
                        // but their parameters are still added below. For example, columns ID,
                        // Name, Qty with search column ID give "Insert Into T(Name,Qty) Values
                        // (@Name,@Qty)" with parameters @ID, @Name and @Qty.
                        insertFields = (searchColumns != null && searchColumns.Contains(dC.ColumnName)) ? insertFields : insertFields + dC.ColumnName + ",";
                        values = (searchColumns != null && searchColumns.Contains(dC.ColumnName)) ? values : values + "@" + dC.ColumnName + ",";
                    }
                    else
                    {
                        // On update, search columns go into the WHERE clause and all other columns
                        // into SET. For example, "Update T Set Name=@Name,Qty=@Qty Where ID=@ID".
                        if (searchColumns.Contains(dC.ColumnName))
                            condition = condition + dC.ColumnName + "=@" + dC.ColumnName + " AND ";
                        else
                            values = values + dC.ColumnName + "=@" + dC.ColumnName + ",";
                    }
                    // Every column value, including DBNull, is bound as a parameter.
                    dataParmList.Add("@" + dC.ColumnName, dataRow[dC]);
                }
                // This removes the trailing comma; the condition loses its trailing " AND " in the
                // same way two lines below.
                insertFields = (insertFields.Length > 0) ? insertFields.Substring(0, insertFields.Length - 1) : "";
                values = (values.Length > 0) ? values.Substring(0, values.Length - 1) : "";
                condition = (condition.Length > 0) ? condition.Substring(0, condition.Length - 5) : "";

                if (action == "insert")
                {
                    // Insert query
                    query = "Insert Into " + objectName + "(" + insertFields + ") Values (" + values + ")" + ((condition.Length > 0) ? " Where " + condition : "");
                    // The condition is built only for update, so an insert never gets a Where
                    // clause.
                    issue = _dbProvider.InsertData(query, dataParmList, isStoredProcedure);
                }
                else
                {
                    // Update query
                    query = "Update " + objectName + " Set " + values + ((condition.Length > 0) ? " Where " + condition : "");
                    issue = _dbProvider.UpdateData(query, dataParmList, isStoredProcedure);
                }

                // A failed row makes the result false, but the loop still runs the remaining rows,
                // and statements already sent are not undone here.
                result = (!issue) ? false : result;
            }
                
            return result;
        }

        /// <summary>
        /// Remove Data Rows
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="searchFieldsDict"></param>
        /// <param name="isStoredProcedure"></param>
        /// <returns></returns>
        public static bool RemoveEntityDataFromDB(Entity entity, Dictionary<string, object> searchFieldsDict, bool isStoredProcedure)
        {
            bool result = false;
            string query = "";
            string whereExpression = "";
            // The entity must not be null: its TableName is read before any check.
            string objectName = entity.TableName;

            // An empty search dictionary is rejected, so a Delete without a Where clause is never
            // built.
            if (searchFieldsDict == null || searchFieldsDict.Count == 0)
            {
                ResultItem = logger.Error(900000 + RtnCIMDBCmn.Code + 15, "Couldn't remove entity data from Database due to empty search data", 0);
                return result;
            }
            
            if (_dbProvider == null)
            {
                ResultItem = logger.Error(900000 + RtnCIMDBCmn.Code + 16, "Couldn't remove entity data from Database. Please set Database Provider first", 0);
                return result;
            }
            Dictionary<string, object> dataParmList = new Dictionary<string, object>();
            List<DataColumn> dataColumns = GetEntityColumnsFromDB(entity);

            if (dataColumns == null || dataColumns.Count == 0)
            {
                ResultItem = logger.Error(900000 + RtnCIMDBCmn.Code + 17, "Couldn't remove entity data from Database due to empty DB columns", 0);
                return result;
            }

            foreach (string key in searchFieldsDict.Keys)
            {
                    // Keys are checked against the column names case-insensitively.
                    if (!dataColumns.Exists(x => x.ColumnName.ToLower() == key.ToLower()))
                    {
                        ResultItem = logger.Error(900000 + RtnCIMDBCmn.Code + 18, "Couldn't remove entity data from Database due to invalid column "+ key, 0);
                        return result;
                    }


                    // Every key adds an equality test joined with AND; there is no operator
                    // parsing as in GetEntityDataFromDB.
                    whereExpression = whereExpression + key + "=@" + key + " AND ";
                // Values are bound as given, without conversion to the column type.
                dataParmList.Add("@" + key, searchFieldsDict[key]);
            }
            // For example, "A=@A AND B=@B AND " becomes " Where A=@A AND B=@B".
            whereExpression = (whereExpression.Length > 5) ? " Where " + whereExpression.Substring(0, whereExpression.Length - 5) : "";

            // Delete query
            query = "Delete From " + objectName + " " + whereExpression;
            // The provider's boolean is returned as the result.
            result = _dbProvider.DeleteData(query, dataParmList, isStoredProcedure);

            return result;
        }

        /// <summary>
        /// Save Data ot DB
        /// </summary>
        /// <param name="query"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static bool SaveDataToDB(string query, Dictionary<string, object> parameters, bool isStoredProcedure, string action)
        {
            bool result = false;

            if (action == null || action.Trim().Length == 0)
            {
                ResultItem = logger.Error(900000 + RtnCIMDBCmn.Code + 19, "Couldn't save data in Database due to invalid empty action", 0);
                return result;
            }
            // Parameters are required only for plain queries; a stored procedure may run without
            // any.
            if (!isStoredProcedure)
            {
                if (parameters == null || parameters.Count == 0)
                {
                    ResultItem = logger.Error(900000 + RtnCIMDBCmn.Code + 20, "Couldn't save data in Database due to invalid empty parameters", 0);
                    return result;
                }
            }
            if (_dbProvider == null)
            {
                ResultItem = logger.Error(900000 + RtnCIMDBCmn.Code + 21, "Couldn't save data in Database. Please set Database Provider first.", 0);
                return result;
            }
            // Matching is case-sensitive, so any other action, such as "Insert", returns false
            // without a log entry.
            switch (action)
            {
                case "insert":
                    result = _dbProvider.InsertData(query, parameters, isStoredProcedure);
                    break;
                case "update":
                    result = _dbProvider.UpdateData(query, parameters, isStoredProcedure);
                    break;
                case "delete":
                    result = _dbProvider.DeleteData(query, parameters, isStoredProcedure);
                    break;
            }
            return result;
        }

        /// <summary>
        /// @function: Get Instance Data From Data Row
        /// @func class: DBUtility
        /// @datetime: Oct-13-2011
        /// @param data rows from database
        /// @return List<T> instance
        /// @version: v 1.0.0
        /// </summary>
        public static List<T> GetInstanceDataFromDataRow<T>(List<DataRow> drList)
        {
            List<T> retInstance = new List<T>();
            // This table is replaced by each row's own Table in the loop.
            DataTable dataTable = new DataTable();

            if (drList == null || drList.Count == 0)
            {
                ResultItem = logger.Error(900000 + RtnCIMDBCmn.Code + 22, "Couldn't get Instance Data from data rows due to empty data", 0);
                return retInstance;
            }
            // Get properties
            PropertyInfo[] properties = typeof(T).GetProperties();
            if (properties == null || properties.Length == 0)
            {
                ResultItem = logger.Error(900000 + RtnCIMDBCmn.Code + 23, "Couldn't get Instance Data from data rows due to empty property", 0);
                return retInstance;
            }
            foreach (DataRow dataRow in drList)
            {
                // Each row's own table is used, so rows from different tables can be passed in one
                // list.
                dataTable = dataRow.Table;
                // There is no try/catch here, unlike GetDataFromDB, so a construction or
                // conversion error reaches the caller.
                T item = (T)Activator.CreateInstance(typeof(T));
                foreach (PropertyInfo propertyInfo in properties)
                {
                    if (dataTable.Columns.Contains(propertyInfo.Name))
                    {
                        var type = Nullable.GetUnderlyingType(propertyInfo.PropertyType) ?? propertyInfo.PropertyType;

                        // This uses the same matching as GetDataFromDB: direct assignment when the
                        // types match, and DBNull or empty text leaves the default.
                        if (type == dataRow[propertyInfo.Name].GetType())
                        {
                            propertyInfo.SetValue(item, dataRow[propertyInfo.Name]);
                        }
                        else
                        {
                            if (dataRow[propertyInfo.Name] != null && dataRow[propertyInfo.Name].ToString().Length > 0)
                            {
                                propertyInfo.SetValue(item, type.IsEnum ? Enum.Parse(type, dataRow[propertyInfo.Name].ToString()) : Convert.ChangeType(dataRow[propertyInfo.Name], type));
                            }
                        }
                    }
                }
                retInstance.Add(item);
            }
            return retInstance;
        }
        #endregion
    }
}
