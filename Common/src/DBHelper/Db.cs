using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using Dapper;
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

        public static List<T> Query<T>(string sql, object parameters = null)
        {
            using (var db = Open())
                return db.Query<T>(sql, parameters).ToList();
        }

        public static T QueryFirst<T>(string sql, object parameters = null)
        {
            using (var db = Open())
                return db.QueryFirstOrDefault<T>(sql, parameters);
        }

        public static T Scalar<T>(string sql, object parameters = null)
        {
            using (var db = Open())
                return db.ExecuteScalar<T>(sql, parameters);
        }
    }
}
