/*
 * Walks through the DBCom layer against the database stored under the key VisionDB. It creates the
 * Camera table, registers it in EntityList and empties it, then prints the entity names and
 * Camera's columns. Next it inserts two rows, raises the resolution of the one matched by a LIKE
 * filter, reads the matching rows back as Camera objects and removes one row by name. It ends by
 * searching on a column the table lacks and printing what DBUtility.ResultItem holds. The provider
 * must be handed to DBUtility before any DBUtility call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using IXVEVO.Vision.MgrInf.DBCom;
using MySqlConnector;

namespace DBComExample
{
    /// <summary>
    /// Its property names equal the Camera table's columns, so GetInstanceDataFromDataRow can fill
    /// it from the rows read back below.
    /// </summary>
    public class Camera
    {
        public int CameraID { get; set; }

        public string CameraName { get; set; }

        public int Resolution { get; set; }
    }

    public static class Program
    {
        public static void Main()
        {
            // The connection string is read once here; each provider call then opens and disposes
            // its own connection.
            DataBaseProvider provider = new DataBaseProvider(MySqlConnectorFactory.Instance, "VisionDB");
            DBUtility.SetDBProvider(provider);

            // A sample table of its own, registered in EntityList, emptied at each run
            provider.InsertData("Create Table If Not Exists Camera (CameraID INT AUTO_INCREMENT PRIMARY KEY, CameraName VARCHAR(50), Resolution INT)", null, false);
            // The Where Not Exists keeps reruns from adding a second Camera row to EntityList, and
            // GetEntityFromName("Camera") below needs that row.
            provider.InsertData("Insert Into EntityList (EntityName, TableName, IsTable, Description) Select 'Camera', 'Camera', TRUE, 'Sample cameras' From DUAL"
                + " Where Not Exists (Select 1 From EntityList Where EntityName = 'Camera')", null, false);
            provider.DeleteData("Delete From Camera", null, false);

            foreach (KeyValuePair<int, string> name in DBUtility.GetEntityNames())
            {
                Console.WriteLine("Entity " + name.Key + ": " + name.Value);
            }
            Entity camera = DBUtility.GetEntityFromName("Camera");
            foreach (DataColumn column in DBUtility.GetEntityColumns(camera.EntityID))
            {
                Console.WriteLine("Column " + column.ColumnName + ": " + column.DataType.Name);
            }

            // CameraID is named as the key column, so the insert leaves it out and AUTO_INCREMENT
            // numbers the rows, as the tests check.
            DataTable table = new DataTable();
            table.Columns.Add("CameraID", typeof(int));
            table.Columns.Add("CameraName", typeof(string));
            table.Columns.Add("Resolution", typeof(int));
            table.Rows.Add(0, "Front", 1080);
            table.Rows.Add(0, "Rear", 720);
            List<string> keyColumns = new List<string> { "CameraID" };
            Console.WriteLine("Insert: " + DBUtility.SaveEntityDataToDB(camera, new List<DataRow>(table.Select()), keyColumns, "insert", false));

            // The operator sits at the front of the value: "LIKE%ro%" matches "Front" but not
            // "Rear", so rows holds one row.
            List<DataRow> rows = DBUtility.GetEntityDataFromDB(camera, new Dictionary<string, object> { { "CameraName", "LIKE%ro%" } }, false);
            rows[0]["Resolution"] = 2160;
            // CameraID serves as the search column, so only Front's row gets 2160.
            Console.WriteLine("Update: " + DBUtility.SaveEntityDataToDB(camera, rows, keyColumns, "update", false));

            // Front (2160) passes ">=1000" and Rear (720) does not.
            rows = DBUtility.GetEntityDataFromDB(camera, new Dictionary<string, object> { { "Resolution", ">=1000" } }, false);
            foreach (Camera item in DBUtility.GetInstanceDataFromDataRow<Camera>(rows))
            {
                Console.WriteLine("Resolution >= 1000: " + item.CameraID + " " + item.CameraName + " " + item.Resolution);
            }

            Console.WriteLine("Remove: " + DBUtility.RemoveEntityDataFromDB(camera, new Dictionary<string, object> { { "CameraName", "Rear" } }, false));

            // Zoom is not a column; the tests show this yields no rows and leaves code 918005 in
            // ResultItem, which is printed instead of the result.
            DBUtility.GetEntityDataFromDB(camera, new Dictionary<string, object> { { "Zoom", 2 } }, false);
            Console.WriteLine("Unknown column: " + DBUtility.ResultItem.Code + " " + DBUtility.ResultItem.Message);
        }
    }
}
