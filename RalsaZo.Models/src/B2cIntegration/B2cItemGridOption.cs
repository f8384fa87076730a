/*
 * Names one store-side grid option, OptionB2cID, within a configuration; B2cItemGridValue rows
 * point to it.
 */
namespace RalsaZo.Models.B2cIntegration
{
    public class B2cItemGridOption
    {
        public int B2cItemGridOptionID { get; set; }

        public int B2cConfigurationID { get; set; }

        public int OptionB2cID { get; set; }

        public string Name { get; set; }
    }
}
