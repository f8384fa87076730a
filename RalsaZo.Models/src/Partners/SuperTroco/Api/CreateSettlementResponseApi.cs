namespace RalsaZo.Models.Partners.SuperTroco.Api
{
    /// <summary>
    /// Response for create Settlement to Partner
    /// </summary>
    public class CreateSettlementResponseApi
    {
        /// <summary>
        /// Totvs code
        /// </summary>
        public string code { get; set; }

        public string message { get; set; }
    }
}
