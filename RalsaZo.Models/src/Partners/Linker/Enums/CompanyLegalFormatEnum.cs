/*
 * Company legal formats for Linker and a parser from their text codes.
 */
namespace RalsaZo.Models.Partners.Linker.Enums
{
    /// <summary>
    /// MEI is the first member and so the default value.
    /// </summary>
    public enum CompanyLegalFormatEnum
    {
        MEI,
        EI,
        EIRELI,
        LTDA,
        COOP,
        SA,
        SS,
        UNKNOWN
    }

    public static class CompanyLegalFormatEnumExtension
    {
        /// <summary>
        /// Only the seven exact upper-case codes match. The receiver is ignored, and "ltda", null
        /// or unknown text gives UNKNOWN.
        /// </summary>
        public static CompanyLegalFormatEnum FromString(this CompanyLegalFormatEnum type, string str)
        {
            switch (str)
            {
                case "MEI": return CompanyLegalFormatEnum.MEI;
                case "EI": return CompanyLegalFormatEnum.EI;
                case "EIRELI": return CompanyLegalFormatEnum.EIRELI;
                case "LTDA": return CompanyLegalFormatEnum.LTDA;
                case "COOP": return CompanyLegalFormatEnum.COOP;
                case "SA": return CompanyLegalFormatEnum.SA;
                case "SS": return CompanyLegalFormatEnum.SS;
                default: return CompanyLegalFormatEnum.UNKNOWN;
            }
        }
    }
}
