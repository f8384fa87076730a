namespace RalsaZo.Models.Carrier
{
    /// <summary>
    /// Size (cm) and weight (kg) of a shipped item, as the catalog item holds them.
    /// </summary>
    public class ItemDimensions
    {
        public decimal height { get; set; }
        public decimal length { get; set; }
        public decimal weight { get; set; }
        public decimal width { get; set; }
    }
}
