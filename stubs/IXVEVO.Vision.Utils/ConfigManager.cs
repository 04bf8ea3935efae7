// Stand-in for the maker's IXVEVO.Vision.Utils.MgrCnfg.ConfigManager, written from its caller DBConnection.
using System.Configuration;

namespace IXVEVO.Vision.Utils.MgrCnfg
{
    /// <summary>
    /// @FUNCTION: read the application's configuration file
    /// @CLASS: ConfigManager
    /// </summary>
    public static class ConfigManager
    {
        /// <summary>
        /// @function: get the connection string of that name from the configuration file
        /// @func class: ConfigManager
        /// @param database key name
        /// @return connection string, null for an unknown name
        /// @version 1.0.0.1
        /// </summary>
        public static string GetConnectionString(string dbKeyName)
        {
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[dbKeyName];
            if (settings == null)
            {
                return null;
            }
            return settings.ConnectionString;
        }
    }
}
