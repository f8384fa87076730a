/*
 * Carries a list of order strings, and the constructor starts it empty, so Add works without a
 * null check.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.MelhorEnvio
{
    public class MelhorEnvioOrdersRequest
    {
        public MelhorEnvioOrdersRequest()
        {
            orders = new List<string>();
        }

        public List<string> orders { get; set; }
    }
}
