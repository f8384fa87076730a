using CyraRel.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace CyraRel.DataAccess
{
    /// <summary>
    /// Acesso ao arquivo SQLite: comandos na transação recebida e leitura das linhas para os modelos
    /// (colunas com o nome das propriedades; listas e objetos guardados em JSON)
    /// </summary>
    public partial class BaseDataAccess
    {
        public int ExecuteNonQuery(DatabaseTransaction transaction, string sqlStatement, Dictionary<string, object> parameters = null)
        {
            using (SQLiteCommand sqliteCommand = CreateCommand(transaction, sqlStatement, parameters))
                return sqliteCommand.ExecuteNonQuery();
        }

        protected object ExecuteScalar(DatabaseTransaction transaction, string sqlStatement, Dictionary<string, object> parameters = null)
        {
            using (SQLiteCommand sqliteCommand = CreateCommand(transaction, sqlStatement, parameters))
                return sqliteCommand.ExecuteScalar();
        }

        protected List<T> ExecuteList<T>(DatabaseTransaction transaction, string sqlStatement, Dictionary<string, object> parameters = null) where T : new()
        {
            var list = new List<T>();
            // The property map is built once per call. Lookup ignores case, so a column named
            // "number" fills a property named Number. Properties without a setter are never
            // filled.
            var properties = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(a => a.CanWrite).ToDictionary(a => a.Name, StringComparer.OrdinalIgnoreCase);

            using (SQLiteCommand sqliteCommand = CreateCommand(transaction, sqlStatement, parameters))
            using (SQLiteDataReader reader = sqliteCommand.ExecuteReader())
            {
                while (reader.Read())
                {
                    var item = new T();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        // NULL cells and columns without a matching property leave the property at
                        // the value set by new T().
                        if (reader.IsDBNull(i) || !properties.TryGetValue(reader.GetName(i), out PropertyInfo property))
                            continue;

                        property.SetValue(item, ConvertFromDatabase(reader.GetValue(i), property.PropertyType));
                    }
                    list.Add(item);
                }
            }

            return list;
        }

        protected T ExecuteFirst<T>(DatabaseTransaction transaction, string sqlStatement, Dictionary<string, object> parameters = null) where T : new()
        {
            // Reads every row and keeps the first. Returns default(T), which is null for classes,
            // when there are no rows.
            return ExecuteList<T>(transaction, sqlStatement, parameters).FirstOrDefault();
        }

        /// <summary>
        /// Nomes das colunas da tabela (PRAGMA table_info)
        /// </summary>
        protected List<string> ListColumnNames(DatabaseTransaction transaction, string tableName)
        {
            var columns = new List<string>();
            // The table name is placed in the text as a quoted literal with single quotes doubled.
            // For example, O'X becomes 'O''X'.
            using (SQLiteCommand sqliteCommand = CreateCommand(transaction, string.Format("PRAGMA table_info('{0}');", tableName.Replace("'", "''")), null))
            using (SQLiteDataReader reader = sqliteCommand.ExecuteReader())
            {
                while (reader.Read())
                    columns.Add(reader["name"].ToString());
            }
            return columns;
        }

        /// <summary>
        /// Insere o objeto nas colunas da tabela que têm o nome das suas propriedades; devolve o ID gerado
        /// </summary>
        protected long Insert(DatabaseTransaction transaction, string tableName, object item, params string[] excludedColumns)
        {
            // Columns listed in excludedColumns are left out of the INSERT, so SQLite uses their
            // defaults.
            var values = GetColumnValues(transaction, tableName, item, excludedColumns);
            // Both statements run in one command, and ExecuteScalar returns the rowid produced by
            // the second one, for example 42 for the new row.
            var sqlStatement = string.Format("INSERT INTO {0} ({1}) VALUES ({2}); SELECT last_insert_rowid();",
                tableName,
                string.Join(", ", values.Keys.Select(a => "[" + a + "]")),
                string.Join(", ", values.Keys.Select(a => "@" + a)));

            return Convert.ToInt64(ExecuteScalar(transaction, sqlStatement, values.ToDictionary(a => "@" + a.Key, a => a.Value)));
        }

        /// <summary>
        /// Atualiza as colunas da tabela que têm o nome das propriedades do objeto, na linha da chave informada
        /// </summary>
        protected int Update(DatabaseTransaction transaction, string tableName, object item, string keyColumn)
        {
            // The key column is left out of SET, so the key itself is never changed by this
            // update.
            var values = GetColumnValues(transaction, tableName, item, keyColumn);
            var parameters = values.ToDictionary(a => "@" + a.Key, a => a.Value);
            // The key is bound separately, for example as @key_ID when keyColumn is "ID".
            // GetProperty is case-sensitive here, unlike the column matching, so keyColumn must
            // match the property name exactly or GetValue is called on null and throws.
            parameters.Add("@key_" + keyColumn, ConvertToDatabase(item.GetType().GetProperty(keyColumn).GetValue(item, null)));

            var sqlStatement = string.Format("UPDATE {0} SET {1} WHERE [{2}] = @key_{2};",
                tableName,
                string.Join(", ", values.Keys.Select(a => string.Format("[{0}] = @{0}", a))),
                keyColumn);

            // Returns the number of rows changed, which is 0 when no row has that key.
            return ExecuteNonQuery(transaction, sqlStatement, parameters);
        }

        /// <summary>
        /// Script de INSERT com todas as linhas da tabela
        /// </summary>
        protected string GenerateTableSnapshot(DatabaseTransaction transaction, string tableName)
        {
            var sb = new StringBuilder();
            using (SQLiteCommand sqliteCommand = CreateCommand(transaction, string.Format("SELECT * FROM {0};", tableName), null))
            using (SQLiteDataReader reader = sqliteCommand.ExecuteReader())
            {
                // Column names are read once, before the rows. An empty table produces an empty
                // string.
                var columnNames = Enumerable.Range(0, reader.FieldCount).Select(i => "[" + reader.GetName(i) + "]").ToList();
                while (reader.Read())
                {
                    var values = Enumerable.Range(0, reader.FieldCount).Select(i => ToSqlLiteral(reader.GetValue(i)));
                    // Each row becomes its own INSERT line ending in CRLF, with its values written
                    // as literals.
                    sb.AppendFormat("INSERT INTO {0} ({1}) VALUES ({2});\r\n", tableName, string.Join(", ", columnNames), string.Join(", ", values));
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Valor escrito como literal SQL (texto entre aspas, números e datas em formato invariável)
        /// </summary>
        protected static string ToSqlLiteral(object value)
        {
            // Converting first turns enums into integers and complex objects into JSON text, so
            // they then follow the number and string branches.
            value = ConvertToDatabase(value);
            if (value == null || value is DBNull)
                return "NULL";
            if (value is string text)
                return "'" + text.Replace("'", "''") + "'";
            if (value is DateTime date)
                return "'" + date.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "'";
            if (value is byte[] bytes)
                return "X'" + BitConverter.ToString(bytes).Replace("-", string.Empty) + "'";
            // Numbers use invariant formatting, so the decimal 1.5 is written as 1.5 and not 1,5.
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private Dictionary<string, object> GetColumnValues(DatabaseTransaction transaction, string tableName, object item, params string[] excludedColumns)
        {
            // The column set ignores case, so property names match columns whatever their case.
            var columns = new HashSet<string>(ListColumnNames(transaction, tableName), StringComparer.OrdinalIgnoreCase);
            var values = new Dictionary<string, object>();
            foreach (PropertyInfo property in item.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || !columns.Contains(property.Name) || excludedColumns.Contains(property.Name, StringComparer.OrdinalIgnoreCase))
                    continue;

                // Each key is the property's own name and later becomes the parameter name, for
                // example @Number.
                values[property.Name] = ConvertToDatabase(property.GetValue(item, null));
            }
            return values;
        }

        private static SQLiteCommand CreateCommand(DatabaseTransaction transaction, string sqlStatement, Dictionary<string, object> parameters)
        {
            // Every command joins the caller's transaction and uses its connection.
            var sqliteTransaction = transaction.GetSqLiteTransaction();
            var sqliteCommand = new SQLiteCommand(sqlStatement, sqliteTransaction.Connection, sqliteTransaction);
            if (parameters != null)
            {
                foreach (var parameter in parameters)
                    sqliteCommand.Parameters.AddWithValue(parameter.Key, parameter.Value ?? DBNull.Value);
            }
            return sqliteCommand;
        }

        private static object ConvertToDatabase(object value)
        {
            if (value == null)
                return null;

            Type type = value.GetType();
            if (type.IsEnum)
                return Convert.ToInt64(value);
            // Strings, dates, byte arrays, primitives such as int and bool, and decimal are passed
            // to SQLite unchanged.
            if (value is string || value is DateTime || value is byte[] || type.IsPrimitive || value is decimal)
                return value;

            // Anything else becomes JSON text. For example, a List<int> holding 1 and 2 is stored
            // as [1,2].
            return JsonConvert.SerializeObject(value);
        }

        private static object ConvertFromDatabase(object value, Type propertyType)
        {
            // Nullable properties are converted to their underlying type. NULL cells never reach
            // this method, because ExecuteList skips them.
            Type type = Nullable.GetUnderlyingType(propertyType) ?? propertyType;

            // Values that already have the target type pass through, for example an integer column
            // read as long into a long property.
            if (type.IsInstanceOfType(value))
                return value;
            if (type.IsEnum)
                return Enum.ToObject(type, Convert.ToInt64(value));
            if (type == typeof(DateTime))
                return value is string text ? DateTime.Parse(text, CultureInfo.InvariantCulture) : Convert.ToDateTime(value);
            // Booleans stored as text accept "1" or "true" in any case. Numeric ones are true when
            // they are not zero.
            if (type == typeof(bool))
                return value is string flag ? (flag == "1" || string.Equals(flag, "true", StringComparison.OrdinalIgnoreCase)) : Convert.ToInt64(value) != 0;
            if (type == typeof(string))
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            // Other numeric targets are converted with invariant culture. For example, a long 7
            // becomes an int 7 for an int property.
            if (type.IsPrimitive || type == typeof(decimal))
                return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);

            // Remaining types, such as lists and objects, are read back from JSON using the
            // property's declared type.
            return JsonConvert.DeserializeObject(Convert.ToString(value), propertyType);
        }
    }
}
