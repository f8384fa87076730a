/*
 * Describes one export column: its name, width and optional required flag.
 */
namespace RalsaZo.Models.Common
{
    public class ExportColumnInfo
    {
        public string Name { get; set; }
        public int Width { get; set; }
        public bool? IsRequired { get; set; }
    }
}
