/*
 * Holds the client, contract and payment type ids that ItiAccount carries.
 */
namespace RalsaZo.Models.Partners.Iti
{
    public class ClientAccount
    {
        public string ClientID { get; set; }
        public string ContractID { get; set; }
        public int PaymentTypeID { get; set; }
    }
}
