/*
 * Maps a local item size, ItemSizeID, to its store-side id ItemSizeB2cID and name for one
 * configuration.
 */
namespace RalsaZo.Models.B2cIntegration
{
    public class B2cItemSize
    {
        public int B2cItemSizeID { get; set; }

        public int B2cConfigurationID { get; set; }

        public int ItemSizeID { get; set; }

        public int ItemSizeB2cID { get; set; }

        public string NameB2c { get; set; }
    }
}
