using System;
using System.Configuration;
using System.Data;
using Npgsql;

namespace SOLRANEX.DBHelper
{
    /// <summary>
    /// Opens connections to the PostgreSQL database named by the SOLRANEXDB connection string of
    /// the process's config file, or else by the SOLRANEX_DB environment variable.
    /// </summary>
    public static class Db
    {
        public const string ConnectionStringName = "SOLRANEXDB";

        public static string ConnectionString
        {
            get
            {
                return ConfigurationManager.ConnectionStrings[ConnectionStringName]?.ConnectionString
                    ?? Environment.GetEnvironmentVariable("SOLRANEX_DB");
            }
        }

        public static IDbConnection Open()
        {
            var connection = new NpgsqlConnection(ConnectionString);
            connection.Open();
            return connection;
        }
    }
}
