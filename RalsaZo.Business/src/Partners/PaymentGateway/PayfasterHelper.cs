namespace RalsaZo.Business.Partners.PaymentGateway
{
    using Configuration = RalsaZo.Library.Configuration;

    /// <summary>
    /// Payfaster (the marketplace payment gateway): its API address and the masking of card data
    /// written to the logs.
    /// </summary>
    public static class PayfasterHelper
    {
        /// <summary>
        /// The Payfaster API base address (setting "PayFaster:Url"), ending with '/'.
        /// </summary>
        public static string GetApiPayFasterDomain()
        {
            string url = Configuration.GetString("PayFaster:Url", true);
            return url.EndsWith("/") ? url : url + "/";
        }

        /// <summary>
        /// Keeps only the last four digits, e.g. "4111111111111111" becomes "************1111".
        /// </summary>
        public static string HideCreditCardNumber(string cardNumber)
        {
            if (string.IsNullOrEmpty(cardNumber) || cardNumber.Length <= 4)
                return cardNumber;
            return new string('*', cardNumber.Length - 4) + cardNumber.Substring(cardNumber.Length - 4);
        }

        /// <summary>
        /// The security code is hidden whole.
        /// </summary>
        public static string HideCreditCardValidationCode(string validationCode)
        {
            if (string.IsNullOrEmpty(validationCode))
                return validationCode;
            return new string('*', validationCode.Length);
        }
    }
}
