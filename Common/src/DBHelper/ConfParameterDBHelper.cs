using Common.DbPropertyLayer;

namespace SOLRANEX.DBHelper
{
    public static class ConfParameterDBHelper
    {
        /// <summary>
        /// The bank's own row of the parameter, or else the row for all banks.
        /// </summary>
        public static ConfParameter GetConfParameter(string name, long? bankId = null)
        {
            return Db.QueryFirst<ConfParameter>("SELECT * FROM \"ConfParameter\" WHERE \"Name\" = @name AND (\"BankId\" IS NULL OR \"BankId\" = @bankId) ORDER BY \"BankId\" NULLS LAST LIMIT 1", new { name, bankId });
        }
    }
}
