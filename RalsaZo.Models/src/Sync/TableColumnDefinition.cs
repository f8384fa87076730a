/*
 * Models one table column as a base type plus constraint flags and a default value, and converts
 * to and from SQL column-definition text through FullType. Reading FullType builds the text from
 * Type and the flags, while assigning it parses text back into Type and the flags.
 */
using System;
namespace RalsaZo.Models.Sync
{
    public class TableColumnDefinition
    {
        public int CID { get; set; }
        public string Name { get; set; }
        public string FullType
        {
            get
            {
                // Type must be set first. For example, Type INTEGER with IsPrimaryKey and
                // IsAutoIncrement yields "INTEGER PRIMARY KEY AUTOINCREMENT", and the clauses
                // always appear in this order.
                if (string.IsNullOrEmpty(Type))
                    throw new InvalidOperationException(string.Format("Type for TableColumnDefinition not specified"));
                var value = Type;
                if (IsPrimaryKey)
                    value += " PRIMARY KEY";
                if (IsAutoIncrement)
                    value += " AUTOINCREMENT";
                if (NotNull)
                    value += " NOT NULL";
                if (!string.IsNullOrEmpty(DefaultValue))
                    value += " DEFAULT " + DefaultValue;
                if (IsCollateNoCase)
                    value += " COLLATE NOCASE";

                return value;
            }
            set
            {
                // Matching is a case-insensitive substring search and the first hit wins, so
                // "BIGINT" or "int" becomes INTEGER. Text naming none of the five types throws,
                // and a null value throws on IndexOf.
                if (value.IndexOf("TEXT", StringComparison.CurrentCultureIgnoreCase) != -1)
                    this.Type = "TEXT";
                else if (value.IndexOf("INTEGER", StringComparison.CurrentCultureIgnoreCase) != -1 || value.IndexOf("INT", StringComparison.CurrentCultureIgnoreCase) != -1)
                    this.Type = "INTEGER";
                else if (value.IndexOf("DATETIME", StringComparison.CurrentCultureIgnoreCase) != -1)
                    this.Type = "DATETIME";
                else if (value.IndexOf("BIT", StringComparison.CurrentCultureIgnoreCase) != -1)
                    this.Type = "BIT";
                else if (value.IndexOf("FLOAT", StringComparison.CurrentCultureIgnoreCase) != -1)
                    this.Type = "FLOAT";
                else
                    throw new InvalidOperationException(string.Format("Unknow type: \"{0}\" for TableColumnDefinition", value));
                // Flags are only ever set to true here and never cleared, so assigning FullType on
                // a reused instance keeps any flags set earlier.
                if (value.IndexOf("AUTOINCREMENT", StringComparison.CurrentCultureIgnoreCase) != -1)
                    this.IsAutoIncrement = true;
                if (value.IndexOf("NOT NULL", StringComparison.CurrentCultureIgnoreCase) != -1)
                    this.NotNull = true;
                if (value.IndexOf("PRIMARY KEY", StringComparison.CurrentCultureIgnoreCase) != -1)
                    this.IsPrimaryKey = true;
                if (value.IndexOf("COLLATE NOCASE", StringComparison.CurrentCultureIgnoreCase) != -1)
                    this.IsCollateNoCase = true;
                if (value.IndexOf("DEFAULT", StringComparison.CurrentCultureIgnoreCase) != -1)
                {
                    // Only the word right after DEFAULT is kept, so "INTEGER NOT NULL DEFAULT 0"
                    // gives "0". If DEFAULT ends the text, DefaultValue stays unchanged.
                    var splitted = value.Substring(value.IndexOf("DEFAULT", StringComparison.CurrentCultureIgnoreCase)).Split(new Char[] { ' ' });
                    if (splitted.Length > 1) this.DefaultValue = splitted[1];
                }
            }
        }
        public string Type { get; set; }
        public bool IsAutoIncrement { get; set; }
        public bool NotNull { get; set; }
        public string DefaultValue { get; set; }
        public bool IsPrimaryKey { get; set; }
        public bool IsCollateNoCase { get; set; }
    }
}
