/*
 * Turns a status text into ProvuEnumStatus, ignoring case; the enum value the method is called on
 * is never read.
 */
using System;

namespace RalsaZo.Models.Partners.Provu
{
    public static class ProvuEnumStatusExtension
    {
        public static ProvuEnumStatus FromString(this ProvuEnumStatus type, string str)
        {
            // Null is not lowered, so it reaches the switch and falls to undefined like empty or
            // unknown text; "APPROVED" yields approved.
            if (!string.IsNullOrEmpty(str)) str = str.ToLower();
            switch (str)
            {
                case "approved":
                    return ProvuEnumStatus.approved;
                case "denied":
                    return ProvuEnumStatus.denied;
                default:
                    return ProvuEnumStatus.undefined;
            }
        }
    }
}
