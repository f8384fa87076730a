/*
 * Linker document type codes F and J with a parser.
 */
namespace RalsaZo.Models.Partners.Linker.Enums
{
    public enum DocumentTypeEnum
    {
        F,
        J,
        UNKNOWN
    }

    public static class DocumentTypeEnumExtension
    {
        /// <summary>
        /// Case-sensitive: "F" and "J" match, while "f", null or anything else gives UNKNOWN.
        /// </summary>
        public static DocumentTypeEnum FromString(this DocumentTypeEnum type, string str)
        {
            switch (str)
            {
                case "F": return DocumentTypeEnum.F;
                case "J": return DocumentTypeEnum.J;
                default: return DocumentTypeEnum.UNKNOWN;
            }
        }
    }
}
