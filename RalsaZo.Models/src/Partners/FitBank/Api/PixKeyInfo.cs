/*
 * Describes a receiver account together with a key value and its type; every field is a string
 * except PixKeyType.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class PixKeyInfo
    {
        public string ReceiverTaxNumber { get; set; }
        public string ReceiverBankBranch { get; set; }
        public string ReceiverBankAccount { get; set; }
        public string ReceiverBankAccountDigit { get; set; }
        /// <summary>
        /// Kept as a string here, whereas PixQRCodeInfo types the same field as int?.
        /// </summary>
        public string ReceiverAccountType { get; set; }
        public string ReceiverName { get; set; }
        public string PixKeyValue { get; set; }
        public PixKeyTypeEnum PixKeyType { get; set; }
        public string ReceiverBank { get; set; }
        public string ReceiverISPB { get; set; }
    }
}
