/*
 * Describes one column of an item file by type, name, read-only and required flags, with a
 * position that starts unset.
 */
namespace RalsaZo.Models.Catalog
{
    public class ItemFileColumn
    {
        #region Properties
        public ItemFileColumnTypes ColumnType { get; set; }

        public string Name { get; set; }

        public bool IsReadonly { get; set; }

        public int ColumnIndex { get; set; }

        public bool IsRequired { get; set; }

        #endregion

        #region Construtor

        public ItemFileColumn(ItemFileColumnTypes columnType, string name, bool isReadonly = false, bool isRequired = true)
        {
            ColumnType = columnType;
            Name = name;
            IsReadonly = isReadonly;
            // -1 marks that no position has been assigned yet, since 0 is a valid first column.
            ColumnIndex = -1;
            IsRequired = isRequired;
        }
        #endregion
    }
}
