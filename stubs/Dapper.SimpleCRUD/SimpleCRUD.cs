// Stand-in for the Dapper.SimpleCRUD package (not served here): the members the program calls,
// written on Dapper. Table = class name; columns = the simple-typed properties less [NotMapped]
// and [Ignore] ones; [Key] (else a property named Id) is the key; [Column("name")] renames.
// A DateTime with no time of day is written as the date alone (yyyy-MM-dd), the text SQLite's
// date() gives, so the reports' date('...') ranges take in their last day.
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Linq;
using System.Reflection;

namespace Dapper
{
    public static class SimpleCRUD
    {
        public enum Dialect
        {
            SQLite
        }

        private static Dialect _dialect = Dialect.SQLite;

        public static void SetDialect(Dialect dialect)
        {
            _dialect = dialect;
        }

        public static IEnumerable<T> GetList<T>(this IDbConnection connection)
        {
            return connection.GetList<T>("");
        }

        /// <summary>conditions is the SQL after the table name, such as "where ID = 1".</summary>
        public static IEnumerable<T> GetList<T>(this IDbConnection connection, string conditions)
        {
            return connection.Query<T>(SelectSql(typeof(T)) + " " + conditions);
        }

        /// <summary>Each property of whereConditions is an equality test on that column.</summary>
        public static IEnumerable<T> GetList<T>(this IDbConnection connection, object whereConditions)
        {
            var columns = Columns(typeof(T));
            var tests = whereConditions.GetType().GetProperties()
                .Select(p => ColumnName(columns.FirstOrDefault(c => c.Name == p.Name) ?? p) + " = @" + p.Name);
            return connection.Query<T>(SelectSql(typeof(T)) + " where " + string.Join(" and ", tests), whereConditions);
        }

        /// <summary>
        /// Inserts every column; an integer key is left to the database and the new key returned.
        /// Other keys are written as they are and null is returned.
        /// </summary>
        public static long? Insert<T>(this IDbConnection connection, T entity)
        {
            var key = Key(typeof(T));
            bool generated = key != null && IsInteger(key.PropertyType);
            var columns = Columns(typeof(T)).Where(p => !(generated && p == key)).ToList();
            connection.Execute("insert into " + typeof(T).Name + " (" + string.Join(", ", columns.Select(ColumnName))
                + ") values (" + string.Join(", ", columns.Select(p => "@" + p.Name)) + ")", Parameters(entity));
            if (!generated) return null;
            return connection.ExecuteScalar<long>("select last_insert_rowid()");
        }

        /// <summary>Writes every column but the key onto the row with the entity's key.</summary>
        public static int Update<T>(this IDbConnection connection, T entity)
        {
            var key = Key(typeof(T));
            var sets = Columns(typeof(T)).Where(p => p != key).Select(p => ColumnName(p) + " = @" + p.Name);
            return connection.Execute("update " + typeof(T).Name + " set " + string.Join(", ", sets) + WhereKey(key), Parameters(entity));
        }

        public static int Delete<T>(this IDbConnection connection, T entity)
        {
            return connection.Execute("delete from " + typeof(T).Name + WhereKey(Key(typeof(T))), entity);
        }

        private static DynamicParameters Parameters<T>(T entity)
        {
            var parameters = new DynamicParameters();
            foreach (var property in Columns(typeof(T)))
            {
                object value = property.GetValue(entity);
                if (value is DateTime && ((DateTime)value).TimeOfDay == TimeSpan.Zero)
                    value = ((DateTime)value).ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                parameters.Add(property.Name, value);
            }
            return parameters;
        }

        private static string SelectSql(Type type)
        {
            return "select " + string.Join(", ", Columns(type).Select(p => ColumnName(p) + " as " + p.Name)) + " from " + type.Name;
        }

        private static string WhereKey(PropertyInfo key)
        {
            if (key == null) throw new ArgumentException("The entity has no key.");
            return " where " + ColumnName(key) + " = @" + key.Name;
        }

        private static List<PropertyInfo> Columns(Type type)
        {
            return type.GetProperties().Where(p => p.CanWrite && IsSimple(p.PropertyType)
                && !p.IsDefined(typeof(NotMappedAttribute), true)
                && !p.IsDefined(typeof(ServiceStack.DataAnnotations.IgnoreAttribute), true)).ToList();
        }

        private static PropertyInfo Key(Type type)
        {
            var columns = Columns(type);
            return columns.FirstOrDefault(p => p.IsDefined(typeof(KeyAttribute), true))
                ?? columns.FirstOrDefault(p => string.Equals(p.Name, "Id", StringComparison.OrdinalIgnoreCase));
        }

        private static string ColumnName(PropertyInfo property)
        {
            var column = property.GetCustomAttribute<ColumnAttribute>(true);
            return column != null && !string.IsNullOrEmpty(column.Name) ? column.Name : property.Name;
        }

        private static bool IsSimple(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(Guid) || type == typeof(byte[]);
        }

        private static bool IsInteger(Type type)
        {
            return type == typeof(long) || type == typeof(int);
        }
    }
}
