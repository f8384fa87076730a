/*
 * Linker account statuses and a parser that maps their exact text onto the enum.
 */
namespace RalsaZo.Models.Partners.Linker.Enums
{
    /// <summary>
    /// ENRICHING is the first member, so it is the default value, not UNKNOWN.
    /// </summary>
    public enum AccountStatusEnum
    {
        ENRICHING,
        ENRICHED,
        COMPLIANCE_FAIL,
        REFUSED,
        REGISTERED,
        WAITING_DOCUMENTS,
        ANALISYS,
        DENIED,
        ACTIVE,
        CANCELLED,
        ENRICH_FAIL,
        UNKNOWN
    }

    public static class AccountStatusEnumExtension
    {
        /// <summary>
        /// An extension on the enum, so it can be called on any value; the receiver is ignored and
        /// only str decides. Matching is exact and case-sensitive, so "active", null or any
        /// unlisted text gives UNKNOWN.
        /// </summary>
        public static AccountStatusEnum FromString(this AccountStatusEnum type, string str)
        {
            switch (str)
            {
                case "ENRICHING": return AccountStatusEnum.ENRICHING;
                case "ENRICHED": return AccountStatusEnum.ENRICHED;
                case "COMPLIANCE_FAIL": return AccountStatusEnum.COMPLIANCE_FAIL;
                case "REFUSED": return AccountStatusEnum.REFUSED;
                case "REGISTERED": return AccountStatusEnum.REGISTERED;
                case "WAITING_DOCUMENTS": return AccountStatusEnum.WAITING_DOCUMENTS;
                case "ANALISYS": return AccountStatusEnum.ANALISYS;
                case "DENIED": return AccountStatusEnum.DENIED;
                case "ACTIVE": return AccountStatusEnum.ACTIVE;
                case "CANCELLED": return AccountStatusEnum.CANCELLED;
                case "ENRICH_FAIL": return AccountStatusEnum.ENRICH_FAIL;
                default: return AccountStatusEnum.UNKNOWN;
            }
        }
    }
}
