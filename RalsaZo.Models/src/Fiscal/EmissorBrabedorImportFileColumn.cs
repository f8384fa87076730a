/*
 * Reads the DataRow cell named by this column's Value and converts its text to T with
 * Convert.ChangeType; nullable T returns null for missing or DBNull cells.
 */
using RalsaZo.Models.Common;
using System;
using System.Data;

namespace RalsaZo.Models.Fiscal
{
    [IgnoreAngularGenerator]
    public class EmissorBrabedorImportFileColumn<T> : EmissorBrabedorImportFileColumn
    {
        internal EmissorBrabedorImportFileColumn(string name, string value) : base(name, value) { }

        public virtual T GetDataRowValue(DataRow row, IFormatProvider provider = null)
        {
            var resultType = typeof(T);

            var underlyingType = Nullable.GetUnderlyingType(resultType);

            var rowValue = row[this.Value]?.ToString();

            if (underlyingType != null)
            {
                // DBNull.ToString() gives an empty string, not null, so without this test DBNull
                // would reach ChangeType.
                if (rowValue != null && !(row[this.Value] is DBNull))
                {
                    return (T)Convert.ChangeType(rowValue, underlyingType, provider);
                }

                return default(T);
            }

            // A DBNull cell arrives here as "", which stays "" for string but throws
            // FormatException for int.
            return (T)Convert.ChangeType(rowValue, resultType, provider);
        }
    }
}
