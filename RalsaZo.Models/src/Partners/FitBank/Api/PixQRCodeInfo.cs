/*
 * Holds a key value and receiver account details, all strings except ReceiverAccountType.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class PixQRCodeInfo
    {
        public string PixKeyValue { get; set; }
        public string ReceiverBankBranch { get; set; }
        /// <summary>
        /// Nullable int, so null means no type was given, which differs from 0.
        /// </summary>
        public int? ReceiverAccountType { get; set; }
        public string ReceiverName { get; set; }
        public string ReceiverTaxNumber { get; set; }
        public string ReceiverBank { get; set; }
        public string ReceiverBankAccount { get; set; }
        public string ReceiverBankAccountDigit { get; set; }
        public string ReceiverISPB { get; set; }
    }
}
