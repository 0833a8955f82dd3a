// Stand-in for the maker's local storage context (Telerik.Storage.Extensions) over SQLite (Microsoft.Data.Sqlite):
// one table per type, named after the type, one column per public read-write property of a simple type, the [Key]
// property as primary key. Insert, Update and Delete are queued and written by SaveChangesAsync in one transaction.
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;

namespace Telerik.Storage.Extensions
{
    public class Context
    {
        private readonly string connectionString;
        private readonly List<Action<Func<string, SqliteCommand>>> pending = new List<Action<Func<string, SqliteCommand>>>();
        private readonly HashSet<Type> createdTables = new HashSet<Type>();

        static Context()
        {
            SQLitePCL.Batteries_V2.Init();
        }

        /// <summary>A plain file name is placed in the user's local application data folder.</summary>
        public Context(string databaseName)
        {
            var path = Path.IsPathRooted(databaseName) ? databaseName
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), databaseName);
            this.connectionString = new SqliteConnectionStringBuilder { DataSource = path }.ToString();
        }

        public IQueryable<T> GetAll<T>() where T : new()
        {
            return (this.GetAsync<T>("SELECT * FROM " + typeof(T).Name + ";").Result ?? new T[0]).AsQueryable();
        }

        public void Insert<T>(T item)
        {
            var columns = Columns(typeof(T));
            this.Queue(typeof(T), "INSERT INTO " + typeof(T).Name + " (" + string.Join(", ", columns.Select(c => Quote(c.Name))) + ") VALUES ("
                + string.Join(", ", columns.Select(c => "@" + c.Name)) + ");", item, columns);
        }

        public void Update<T>(T item)
        {
            var columns = Columns(typeof(T));
            var key = Key(typeof(T));
            this.Queue(typeof(T), "UPDATE " + typeof(T).Name + " SET " + string.Join(", ", columns.Where(c => c != key).Select(c => Quote(c.Name) + " = @" + c.Name))
                + " WHERE " + Quote(key.Name) + " = @" + key.Name + ";", item, columns);
        }

        public void Delete<T>(T item)
        {
            var key = Key(typeof(T));
            this.Queue(typeof(T), "DELETE FROM " + typeof(T).Name + " WHERE " + Quote(key.Name) + " = @" + key.Name + ";", item, new[] { key });
        }

        public Task SaveChangesAsync()
        {
            var actions = this.pending.ToList();
            this.pending.Clear();
            using (var connection = this.Open())
            using (var transaction = connection.BeginTransaction())
            {
                foreach (var action in actions)
                {
                    action(sql => new SqliteCommand(sql, connection, transaction));
                }

                transaction.Commit();
            }

            return Task.FromResult(0);
        }

        /// <summary>Runs a query and maps its rows onto new T objects; null when the table does not exist yet.</summary>
        public Task<IEnumerable<T>> GetAsync<T>(string sql) where T : new()
        {
            var result = new List<T>();
            using (var connection = this.Open())
            using (var command = new SqliteCommand(sql, connection))
            {
                try
                {
                    using (var reader = command.ExecuteReader())
                    {
                        var properties = Columns(typeof(T)).ToDictionary(p => p.Name, StringComparer.OrdinalIgnoreCase);
                        while (reader.Read())
                        {
                            var item = new T();
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                PropertyInfo property;
                                if (properties.TryGetValue(reader.GetName(i), out property))
                                {
                                    property.SetValue(item, FromDb(reader.GetValue(i), property.PropertyType));
                                }
                            }

                            result.Add(item);
                        }
                    }
                }
                catch (SqliteException e) when (e.Message.Contains("no such table"))
                {
                    return Task.FromResult<IEnumerable<T>>(null);
                }
            }

            return Task.FromResult<IEnumerable<T>>(result);
        }

        public Task<T> GetScalarAsync<T>(string sql)
        {
            using (var connection = this.Open())
            using (var command = new SqliteCommand(sql, connection))
            {
                try
                {
                    var value = command.ExecuteScalar();
                    return Task.FromResult(value == null || value is DBNull ? default(T) : (T)FromDb(value, typeof(T)));
                }
                catch (SqliteException e) when (e.Message.Contains("no such table"))
                {
                    return Task.FromResult(default(T));
                }
            }
        }

        private void Queue(Type type, string sql, object item, IEnumerable<PropertyInfo> columns)
        {
            var values = columns.Select(c => new SqliteParameter("@" + c.Name, ToDb(c.GetValue(item)))).ToList();
            this.pending.Add(newCommand =>
            {
                this.EnsureTable(newCommand, type);
                using (var command = newCommand(sql))
                {
                    command.Parameters.AddRange(values);
                    command.ExecuteNonQuery();
                }
            });
        }

        private void EnsureTable(Func<string, SqliteCommand> newCommand, Type type)
        {
            if (this.createdTables.Contains(type))
            {
                return;
            }

            var key = Key(type);
            var columns = Columns(type).Select(c => Quote(c.Name) + " " + SqlType(c.PropertyType) + (c == key ? " PRIMARY KEY" : string.Empty));
            using (var command = newCommand("CREATE TABLE IF NOT EXISTS " + type.Name + " (" + string.Join(", ", columns) + ");"))
            {
                command.ExecuteNonQuery();
            }

            this.createdTables.Add(type);
        }

        private SqliteConnection Open()
        {
            var connection = new SqliteConnection(this.connectionString);
            connection.Open();
            return connection;
        }

        private static List<PropertyInfo> Columns(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && SqlType(p.PropertyType) != null)
                .ToList();
        }

        /// <summary>Column names are quoted, so a property may be named like an SQL keyword (From, Order, To).</summary>
        private static string Quote(string name)
        {
            return "\"" + name + "\"";
        }

        private static PropertyInfo Key(Type type)
        {
            var columns = Columns(type);
            return columns.FirstOrDefault(p => p.GetCustomAttribute<KeyAttribute>() != null) ?? columns.First(p => p.Name == "Id");
        }

        private static string SqlType(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(bool) || type == typeof(int) || type == typeof(long) || type.IsEnum) return "INTEGER";
            if (type == typeof(double) || type == typeof(float) || type == typeof(decimal)) return "REAL";
            if (type == typeof(string) || type == typeof(Guid) || type == typeof(DateTime)) return "TEXT";
            return null;
        }

        private static object ToDb(object value)
        {
            if (value == null) return DBNull.Value;
            if (value is Guid) return value.ToString();
            if (value is DateTime) return ((DateTime)value).ToString("o", CultureInfo.InvariantCulture);
            if (value is Enum) return Convert.ToInt64(value);
            return value;
        }

        private static object FromDb(object value, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || value is DBNull) return null;
            if (type == typeof(Guid)) return Guid.Parse((string)value);
            if (type == typeof(DateTime)) return DateTime.Parse((string)value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (type.IsEnum) return Enum.ToObject(type, value);
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
