/*
 * Carries the data for one package purchase: session, payment method as text and codes, buyer
 * contact, document and address, card-holder data with a card token, and a bank name.
 */
namespace RalsaZo.Models.Partners
{
    /// <summary>
    /// Objeto que contem os dados do pagamento (Comprador e forma de pagamento).
    /// </summary>
    public class ZenviaPayment
    {

        public int PackageID { get; set; }

        public string PaymentSessionID { get; set; }

        /// <summary>
        /// The method is stored as text here and, together with its chosen option, as integer
        /// codes.
        /// </summary>
        public string PaymentMethod { get; set; }

        public int PaymentMethodCode { get; set; }

        public int PaymentMethodOptionCode { get; set; }

        public string Refrence { get; set; }

        public string SenderName { get; set; }

        public string SenderEmail { get; set; }

        public string SenderHash { get; set; }

        /// <summary>
        /// Area code and phone are separate strings, as they are for the card holder.
        /// </summary>
        public string SenderAreaCode { get; set; }

        public string SenderPhone { get; set; }

        /// <summary>
        /// Document type and number are both free text, and nothing here validates them.
        /// </summary>
        public string SenderDocumentType { get; set; }

        public string SenderDocument { get; set; }

        public string SenderAddressStreet { get; set; }

        public string SenderAddressNumber { get; set; }

        public string SenderAddressComplement { get; set; }

        public string SenderAddressCity { get; set; }

        public string SenderAddressState { get; set; }

        public string SenderAddressDistrict { get; set; }

        public string SenderAddressPostalCode { get; set; }

        public string SenderAddressCountry { get; set; }

        public string CreditCardHolderName { get; set; }

        public string CreditCardToken { get; set; }

        public string CreditCardHolderDocument { get; set; }

        public string CreditCardHolderDocumentType { get; set; }

        public string CreditCardHolderPhone { get; set; }

        public string CreditCardHolderAreaCode { get; set; }

        public string BankName { get; set; }

    }
}
