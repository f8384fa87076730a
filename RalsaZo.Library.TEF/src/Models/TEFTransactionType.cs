/*
 * TEF operations: sale, cancel, management menu and CreditCardRefound.
 */
namespace RalsaZo.Library.TEF.Models
{
    public enum TEFTransactionType
    {
        Sale,
        Cancel,
        ManagementMenu,
        CreditCardRefound
    }
}
