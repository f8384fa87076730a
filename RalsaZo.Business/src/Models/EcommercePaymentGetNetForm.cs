namespace RalsaZo.Models.Ecommerce
{
    /// <summary>
    /// The Getnet sign-up form the store sends by e-mail.
    /// </summary>
    public class EcommercePaymentGetNetForm
    {
        public string CNPJ { get; set; }
        public string AlternativeName { get; set; }
        public string OfficialName { get; set; }
        public string SegmentName { get; set; }
        public decimal AnnualBilling { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Cellphone { get; set; }
    }
}
