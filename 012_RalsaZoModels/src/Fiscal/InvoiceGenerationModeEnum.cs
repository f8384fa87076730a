namespace RalsaZo.Models.Fiscal
{
    public enum InvoiceGenerationModeEnum
    {
        /// <summary>
        /// Generate is 0 and so is the default.
        /// </summary>
        Generate = 0,
        Create = 1,
        Preview = 2
    }
}
