/*
 * Scopes a TEF confirmation can cover: the full sale or a single payment.
 */
namespace RalsaZo.Library.TEF.Models
{
    public enum TEFConfirmationScope
    {
        FullSale,
        SinglePayment
    }
}
