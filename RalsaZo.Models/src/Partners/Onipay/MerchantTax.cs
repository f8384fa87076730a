namespace RalsaZo.Models.Partners.Onipay
{
    /// <summary>
    /// Merchant fee data
    /// </summary>
    public class MerchantTax
    {
        /// <summary>
        /// Fee description
        /// </summary>
        public string description { get; set; }

        /// <summary>
        /// <para>FIXED_VALUES_FEES_PERCENTAGE: Fixed values</para>
        /// <para>VARIABLE_VALUES_FEE_PERCENTAGE: Percentage</para>
        /// </summary>
        public string taxType { get; set; }

        /// <summary>
        /// Fee value
        /// </summary>
        public int taxValue { get; set; }
    }
}
