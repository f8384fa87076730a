/*
 * Maps a local item color, ItemColorID, to its store-side id ItemColorB2cID and name for one
 * configuration.
 */
namespace RalsaZo.Models.B2cIntegration
{
    public class B2cItemColor
    {
        public int B2cItemColorID { get; set; }

        public int B2cConfigurationID { get; set; }

        public int ItemColorID { get; set; }

        public int ItemColorB2cID { get; set; }

        public string NameB2c { get; set; }
    }
}
