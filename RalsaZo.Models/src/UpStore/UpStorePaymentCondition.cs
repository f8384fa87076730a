/*
 * UpStore payment condition model whose only field is a ProductID.
 */
namespace RalsaZo.Models.UpStore
{
    public class UpStorePaymentCondition
    {
        public int ProductID { get; set; }
    }
}
