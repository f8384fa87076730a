/*
 * Carries an UpStore payment choice: method id, installment count, and credit card number,
 * security code, expiry and hash as strings, plus holder name, CPF and CNPJ fields.
 */
namespace RalsaZo.Models.UpStore
{
    public class UpStorePaymentInformation
    {
        public int PaymentMethodID { get; set; }
        public int Installments { get; set; }
        public string CreditCardNumber { get; set; }
        public string CreditCardHolderCPF { get; set; }
        public string CreditCardHolderCNPJ { get; set; }
        public string CreditCardHolder { get; set; }
        public string CreditdCardHash { get; set; }
        public string CreditCardSecurityCode { get; set; }
        public string CreditCardExpiryMonth { get; set; }
        public string CreditCardExpiryYear { get; set; }
    }
}
