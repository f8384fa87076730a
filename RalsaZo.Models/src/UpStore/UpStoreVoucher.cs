/*
 * Ties a voucher string to an order ID and a signature ID.
 */
namespace RalsaZo.Models.UpStore
{
    public class UpStoreVoucher
    {
        #region Properties
        public int OrderID { get; set; }
        public int SignatureID { get; set; }
        public string Voucher { get; set; }
        public UpStoreVoucher()
        { }
        #endregion
    }
}
