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

        public static List<object> Query(Type type, string sql, object parameters = null)
        {
            using (var db = Open())
                return db.Query(type, sql, parameters).ToList();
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

        public static int Execute(string sql, object parameters = null)
        {
            using (var db = Open())
                return db.Execute(sql, parameters);
        }

        /// <summary>
        /// Saves an entity into the table of its name: inserts it when its key is unset (the
        /// database gives the key) or not yet in the table, else updates it; returns the key.
        /// </summary>
        public static TKey Save<T, TKey>(T entity, string key)
        {
            var columns = typeof(T).GetProperties().Where(p => p.CanWrite && p.Name != key).Select(p => p.Name).ToList();
            var keyProperty = typeof(T).GetProperty(key);
            var keyValue = (TKey)keyProperty.GetValue(entity);
            string table = "\"" + typeof(T).Name + "\"";
            bool isNew = EqualityComparer<TKey>.Default.Equals(keyValue, default(TKey));
            using (var db = Open())
            {
                if (!isNew && db.Execute("UPDATE " + table + " SET " + string.Join(", ", columns.Select(c => "\"" + c + "\" = @" + c)) + " WHERE \"" + key + "\" = @" + key, entity) > 0)
                    return keyValue;
                if (!isNew)
                    columns.Add(key);
                keyValue = db.ExecuteScalar<TKey>("INSERT INTO " + table + " (" + string.Join(", ", columns.Select(c => "\"" + c + "\"")) + ") VALUES ("
                    + string.Join(", ", columns.Select(c => "@" + c)) + ") RETURNING \"" + key + "\"", entity);
                keyProperty.SetValue(entity, keyValue);
                return keyValue;
            }
        }
    }
}
