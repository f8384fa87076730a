using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Sync
{
    /// <summary>
    /// One table of the local SQLite database: its name and its columns in order.
    /// </summary>
    public class TableStructure
    {
        public TableStructure()
        {
            ColumnDefitions = new List<TableColumnDefinition>();
        }

        public TableStructure(Enum table) : this()
        {
            Name = table.ToString();
        }

        public string Name { get; set; }
        public List<TableColumnDefinition> ColumnDefitions { get; set; }
    }
}
