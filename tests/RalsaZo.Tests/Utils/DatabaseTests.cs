/*
 * Checks the database helpers: the private rules that map a column's prefix to a DbType and decide
 * whether a column is a field, plus two parameter builders.
 */
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using RalsaZo.Utils;
using Xunit;

namespace RalsaZo.Tests.Utils
{
    public class DatabaseTests
    {
        /// <summary>
        /// Calls a private static method of Database with the column name as its only argument and
        /// casts the result.
        /// </summary>
        private static T Call<T>(string name, string column) =>
            (T)typeof(Database).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { column });

        [Fact]
        public void ColumnPrefixesGiveTypesAndFields()
        {
            Assert.Equal(DbType.Int32, Call<DbType>("GetDbType", "id_client"));
            Assert.Equal(DbType.Double, Call<DbType>("GetDbType", "vl_total"));
            // The type lookup is case-sensitive: the upper-case ID_ prefix falls back to String,
            // yet IsDbField still accepts it.
            Assert.Equal(DbType.String, Call<DbType>("GetDbType", "ID_client"));
            Assert.True(Call<bool>("IsDbField", "ID_client"));
            Assert.False(Call<bool>("IsDbField", "in_system"));
            Assert.False(Call<bool>("IsDbField", "xx"));
        }

        [Fact]
        public void IdListAndForeignKey()
        {
            // Duplicates are kept, one row per value, in a single ID column. A null list gives an
            // empty table.
            DataTable table = Database.CreateIDListParameter(new List<int> { 3, 3, 7 });
            Assert.Equal("ID", table.Columns[0].ColumnName);
            Assert.Equal(3, table.Rows.Count);
            Assert.Equal(0, Database.CreateIDListParameter(null).Rows.Count);
            // 0 is treated as no key and becomes null. Every other value, negative ones included,
            // passes through unchanged.
            Assert.Null(Database.ForeignKeyValue(0));
            Assert.Equal(-5, Database.ForeignKeyValue(-5));
        }
    }
}
