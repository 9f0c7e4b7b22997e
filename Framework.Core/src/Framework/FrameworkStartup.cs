using Hangfire;
using Hangfire.PostgreSql;
using SOLRANEX.DBHelper;

namespace Framework.Core
{
    /// <summary>
    /// The program's start: the background jobs' storage in the database, a Hangfire server that
    /// runs them, and the MoMo callback manager's timer.
    /// </summary>
    public static class FrameworkStartup
    {
        private static BackgroundJobServer _server;

        public static void UseJobStorage()
        {
            GlobalConfiguration.Configuration.UsePostgreSqlStorage(options => options.UseNpgsqlConnection(Db.ConnectionString));
        }

        public static void StartJobServer()
        {
            UseJobStorage();
            _server = _server ?? new BackgroundJobServer();
        }

        public static void Start()
        {
            StartJobServer();
            MoMoPayCallBackManager.Start();
        }
    }
}
