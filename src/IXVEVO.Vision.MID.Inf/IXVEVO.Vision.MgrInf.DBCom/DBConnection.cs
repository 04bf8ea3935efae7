using IXVEVO.Vision.Utils.MgrCnfg;

namespace IXVEVO.Vision.MgrInf.DBCom
{
    /// <summary>
    /// @CODE: CT46B 
    /// @FUNCTION: get the DB connection string
    /// @CLASS: DBConnection
    /// @DATETIME: Nov-24-2011
    /// </summary>
    public static class DBConnection
    {
        /// <summary>
        /// Get the DB connection string
        /// </summary>
        /// <param name="dbKeyName"></param>
        /// <returns></returns>
        public static string GetConnectionString(string dbKeyName)
        {
            // Passes the key straight through. How a key is looked up, and what comes back for an
            // unknown one, is left to ConfigManager.
            return ConfigManager.GetConnectionString(dbKeyName);
        }
    }
}
