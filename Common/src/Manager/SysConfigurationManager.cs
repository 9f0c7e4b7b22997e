using SOLRANEX.DBHelper;

namespace Framework.Manager
{
    /// <summary>
    /// Reads configuration parameters from the ConfParameter table.
    /// </summary>
    public static class SysConfigurationManager
    {
        public static string GetConfParameterValue(string name)
        {
            return ConfParameterDBHelper.GetConfParameter(name)?.Value;
        }

        public static bool GetConfParamBool(string name)
        {
            bool.TryParse(GetConfParameterValue(name), out bool value);
            return value;
        }
    }
}
