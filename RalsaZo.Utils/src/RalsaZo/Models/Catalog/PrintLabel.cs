namespace RalsaZo.Models.Catalog
{
    /// <summary>
    /// A product label to print Amount times: the item's name, bar code and price, with the bar
    /// code image as image source.
    /// </summary>
    public class PrintLabel
    {
        public Item Item { get; set; }
        public string Name { get; set; }
        public string BarcodeImage { get; set; }
        public int Amount { get; set; }
    }

    /// <summary>
    /// Label sheet formats.
    /// </summary>
    public enum PrintLabelEnum
    {
        Pimaco6680 = 1,
        PimacoA4249 = 2
    }
}
