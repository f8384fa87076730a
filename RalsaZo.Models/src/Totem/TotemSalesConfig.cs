/*
 * Totem sales settings for an installation. They cover the sales type and a Sacola toggle with an
 * optional item id and name plus its price and stock. ItemLimitEnabled comes with a MaxItems
 * count.
 */
namespace RalsaZo.Models.Totem
{
    public class TotemSalesConfig
    {
        public int InstallID { get; set; }
        public TotemSalesTypeEnum SalesType { get; set; }
        public bool SacolaEnabled { get; set; }
        public int? SacolaItemID { get; set; }
        public string? SacolaItemName { get; set; }
        public decimal SacolaItemPrice { get; set; }
        public decimal SacolaItemStock { get; set; }
        public bool ItemLimitEnabled { get; set; }
        public int MaxItems { get; set; }
    }
}
