namespace RalsaZo.Models.Partners.InvoiceIssuer
{
    /// <summary>
    /// Card or payment brand identified by its legacy code.
    /// </summary>
    public class PartnerPaymentType
    {
        /// <summary>
        /// ID numérico do parceiro. Formato -> PayPal: 1 | MasterCard: 2 | Visa: 3.
        /// </summary>
        public string PaymentTypeLegacyCode { get; set; }
        /// <summary>
        /// Metodo de Pagamento. Ex: MasterCard, Visa, PayPal
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Codigo de Tarja do Cartão. EX: "ELO" = 990000000001 | "MasterCard" = 990000000002 | "Visa" = 999999999999
        /// </summary>
        public string Code { get; set; }
    }
}
