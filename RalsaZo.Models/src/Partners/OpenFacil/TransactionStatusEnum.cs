/*
 * Transaction states numbered 0 to 9, each with lowercase snake_case Description text such as
 * payment_required for PaymentRequired; code mapping text to a member must compare against the
 * attribute, since Enum.Parse works on member names.
 */
using System.ComponentModel;

namespace RalsaZo.Models.Partners.OpenFacil
{
    public enum TransactionStatusEnum
    {
        [Description("undefined")]
        Undefined = 0,
        [Description("active")]
        Active = 1,
        [Description("opened")]
        Opened = 2,
        [Description("payment_required")]
        PaymentRequired = 3,
        [Description("reverted")]
        Reverted = 4,
        [Description("paid")]
        Paid = 5,
        [Description("partially_reverted")]
        PartiallyReverted = 6,
        [Description("partially_paid")]
        PartiallyPaid = 7,
        [Description("payment_in_process")]
        PaymentInProcess = 8,
        [Description("expired")]
        Expired = 9
    }
}
