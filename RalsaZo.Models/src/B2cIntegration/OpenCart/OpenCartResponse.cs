/*
 * Wraps an OpenCart reply: a success flag, a list of error texts, and a data block holding a
 * session string.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.B2cIntegration.OpenCart
{
    public class OpenCartResponse
    {
        public bool success { get; set; }
        public List<string> error { get; set; }
        public OpenCartData data { get; set; }
    }

    public class OpenCartData
    {
        public string session { get; set; }
    }
}
