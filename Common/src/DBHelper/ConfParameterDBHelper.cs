using System.Linq;
using Common.DbPropertyLayer;
using Dapper;

namespace SOLRANEX.DBHelper
{
    public static class ConfParameterDBHelper
    {
        public static ConfParameter GetConfParameter(string name)
        {
            using (var db = Db.Open())
                return db.Query<ConfParameter>("SELECT * FROM \"ConfParameter\" WHERE \"Name\" = @name", new { name }).FirstOrDefault();
        }
    }
}
