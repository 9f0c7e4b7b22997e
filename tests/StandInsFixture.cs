using System;
using System.Data;
using Dapper;
using Framework.Core;
using SOLRANEX.DBHelper;
using SOLRANEX.Stubs;
using Xunit;

namespace SOLRANEX.Tests
{
    /// <summary>
    /// Starts the stand-ins of stubs/ in this process, unless their ports are taken because
    /// the stand-in program already runs.
    /// </summary>
    public class StandInsFixture
    {
        public StandInsFixture()
        {
            try { StandIns.StartAll(); }
            catch (Exception) { }
            FrameworkStartup.UseJobStorage();
        }

        public static T Scalar<T>(string sql, object parameters = null)
        {
            using (IDbConnection db = Db.Open())
                return db.ExecuteScalar<T>(sql, parameters);
        }
    }

    [CollectionDefinition("Hosts")]
    public class HostsCollection : ICollectionFixture<StandInsFixture> { }
}
