/*
 * Wraps PreSale results as an array, with a status flag and a message.
 */
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Partners.Brarito.Informata.PreSale
{
    public class Response
    {
        public bool status { get; set; }
        public PreSale[] data { get; set; }
        public string message { get; set; }
    }
}
