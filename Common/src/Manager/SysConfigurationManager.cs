/*
 * Reads configuration values by name, optionally for one bank, and returns null when no parameter
 * is found.
 */
using SOLRANEX.DBHelper;

namespace Framework.Manager
{
    /// <summary>
    /// Reads configuration parameters from the ConfParameter table.
    /// </summary>
    public static class SysConfigurationManager
    {
        public static string GetConfParameterValue(string name, long? bankId = null)
        {
            return ConfParameterDBHelper.GetConfParameter(name, bankId)?.Value;
        }

        public static bool GetConfParamBool(string name)
        {
            // A value that is missing or is not "true" or "false" gives false.
            bool.TryParse(GetConfParameterValue(name), out bool value);
            return value;
        }
    }
}
