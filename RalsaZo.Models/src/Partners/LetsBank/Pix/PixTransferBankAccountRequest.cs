/*
 * Asks for a Pix transfer of a decimal amount to a favored account that is chosen by its long id.
 */
namespace RalsaZo.Models.Partners.LetsBank.Pix
{
    public class PixTransferBankAccountRequest : LetsBankApiBaseResponse
    {
        public long accountFavoredId { get; set; }
        public string additionalInformations { get; set; }
        public decimal documentValue { get; set; }
    }
}
