/*
 * Turns one object into one SQL statement with its values written as literals, so that many
 * statements can be joined into a script. Columns are taken from the table structure and matched
 * to public instance properties by name, ignoring case. The chosen operation decides between
 * INSERT, INSERT OR REPLACE and UPDATE; any other operation throws.
 */
using CyraRel.Models;
using RalsaZo.Models.Sync;
using System;
using System.Linq;
using System.Reflection;

namespace CyraRel.DataAccess
{
    public partial class BaseDataAccess
    {
        /// <summary>
        /// Comando SQL (valores escritos como literais, para gravar em lote) que grava o objeto nas colunas da estrutura
        /// que têm o nome das suas propriedades; a chave é a primeira coluna
        /// </summary>
        protected string GetSqlInsertOrUpdateFromObject(TableStructure tableStructure, object item, SqlOperationType sqlOperationType)
        {
            // Columns without a matching property are dropped. Each remaining value goes through
            // ToSqlLiteral, so null becomes NULL and text is quoted.
            var columns = tableStructure.ColumnDefitions
                .Select(column => new { column.Name, Property = item.GetType().GetProperty(column.Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase) })
                .Where(a => a.Property != null)
                .Select(a => new { a.Name, Value = ToSqlLiteral(a.Property.GetValue(item, null)) })
                .ToList();

            switch (sqlOperationType)
            {
                case SqlOperationType.Insert:
                case SqlOperationType.InsertOrReplace:
                    return string.Format("INSERT {0}INTO {1} ({2}) VALUES ({3});",
                        sqlOperationType == SqlOperationType.InsertOrReplace ? "OR REPLACE " : string.Empty,
                        tableStructure.Name,
                        string.Join(", ", columns.Select(a => "[" + a.Name + "]")),
                        string.Join(", ", columns.Select(a => a.Value)));
                case SqlOperationType.Update:
                    // First throws InvalidOperationException when the object has no property for
                    // the key column. The key is left out of SET and used only in WHERE.
                    var key = columns.First(a => string.Equals(a.Name, tableStructure.ColumnDefitions[0].Name, StringComparison.OrdinalIgnoreCase));
                    return string.Format("UPDATE {0} SET {1} WHERE [{2}] = {3};",
                        tableStructure.Name,
                        string.Join(", ", columns.Where(a => a != key).Select(a => string.Format("[{0}] = {1}", a.Name, a.Value))),
                        key.Name,
                        key.Value);
                default:
                    throw new ArgumentOutOfRangeException(nameof(sqlOperationType));
            }
        }
    }
}
