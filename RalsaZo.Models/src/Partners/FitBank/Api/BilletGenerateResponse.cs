/*
 * Single billet generation result that adds the boleto text, an already-exists flag and bank slip
 * details to the shared result.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class BilletGenerateResponse : BilletBaseGenerateResponse
    {
        public string Boleto { get; set; }
        public bool AlreadyExists { get; set; }
        public BankSlip BankSlip { get; set; }
    }
}
