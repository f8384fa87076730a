/*
 * Freight party data: name, CNPJ, address, city, state and IE as strings, plus an integer type.
 */
namespace RalsaZo.Models.B2cIntegration.OpenCart
{
    public class OpenCartOrderFreightRequest
    {
        public string name { get; set; }
        public string cnpj { get; set; }
        public string address { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string ie { get; set; }
        public int type { get; set; }
    }
}
