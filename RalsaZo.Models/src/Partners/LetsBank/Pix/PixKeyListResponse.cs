/*
 * Lists the account's Pix keys, along with a flag for whether the key limit is reached.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.LetsBank.Pix
{
    public class PixKeyListResponse : LetsBankApiBaseResponse
    {
        public bool keyLimitReached { get; set; }
        public List<Pixkey> pixKeys { get; set; }
    }
}
