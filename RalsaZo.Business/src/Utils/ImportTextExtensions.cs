using System.Data;

namespace RalsaZo.Utils
{
    /// <summary>
    /// Helpers of the spreadsheet import in the extension form the import code calls them in.
    /// </summary>
    public static class ImportTextExtensions
    {
        /// <summary>
        /// The text as the import compares it: trimmed, lower case and without accents, so
        /// " Serviço " gives "servico". Null stays null.
        /// </summary>
        public static string UnformatText(this string text)
        {
            if (text == null)
                return null;

            return RalsaZo.Library.Text.RemoveDiacritics(text).Trim().ToLowerInvariant();
        }

        public static bool IsDataRowEmpty(this DataRow row, int columnsCount)
        {
            return Database.IsDataRowEmpty(row, columnsCount);
        }
    }
}
