/*
 * Extract file formats for Linker and a parser from their names.
 */
namespace RalsaZo.Models.Partners.Linker.Enums
{
    public enum ExtractFormatEnum
    {
        /// <summary>
        /// CSV is first, so it is the default value.
        /// </summary>
        CSV,
        PDF,
        XLS,
        OFX,
        UNKNOWN
    }

    public static class ExtractFormatEnumExtension
    {
        /// <summary>
        /// Exact upper-case match only. The receiver is ignored, so "pdf" or null gives UNKNOWN.
        /// </summary>
        public static ExtractFormatEnum FromString(this ExtractFormatEnum type, string str)
        {
            switch (str)
            {
                case "CSV": return ExtractFormatEnum.CSV;
                case "PDF": return ExtractFormatEnum.PDF;
                case "XLS": return ExtractFormatEnum.XLS;
                case "OFX": return ExtractFormatEnum.OFX;
                default: return ExtractFormatEnum.UNKNOWN;
            }
        }
    }
}
