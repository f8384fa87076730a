/*
 * Names one store-side value, ValueB2cID, of the grid option given by B2cItemGridOptionID.
 */
namespace RalsaZo.Models.B2cIntegration
{
    public class B2cItemGridValue
    {
        public int B2cItemGridValueID { get; set; }

        public int B2cConfigurationID { get; set; }

        public int B2cItemGridOptionID { get; set; }

        public int ValueB2cID { get; set; }

        public string Name { get; set; }
    }
}
