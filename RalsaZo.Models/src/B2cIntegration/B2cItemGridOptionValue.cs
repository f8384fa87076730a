/*
 * Links one grid option to one grid value within a grid and configuration, and builds a bracketed
 * label from their names.
 */
namespace RalsaZo.Models.B2cIntegration
{
    public class B2cItemGridOptionValue
    {
        public int B2cItemGridOptionValueID { get; set; }

        public int B2cConfigurationID { get; set; }

        public int B2cItemGridID { get; set; }

        public int B2cItemGridOptionID { get; set; }

        public int B2cItemGridValueID { get; set; }

        public B2cItemGridOption Option { get; set; }

        public B2cItemGridValue Value { get; set; }

        public string Name()
        {
            var generatedName = (Option?.Name ?? string.Empty) + ":" + (Value?.Name ?? string.Empty);

            // When both names are missing or empty, generatedName is just ":" (length 1), so this
            // returns empty. Option "Size" with Value "M" gives "[Size:M]", and "Size" alone gives
            // "[Size:]".
            return (generatedName.Length > 1) ? $"[{generatedName}]" : string.Empty;
        }
    }
}
