/*
 * Sends a PDV's optional date, with the install ID and domain, to be checked.
 */
using System;

namespace RalsaZo.Models.Pos
{
    public class ValidatePdvDateRequest
    {
        public int InstallID { get; set; }
        public string InstallDomain { get; set; }
        public DateTime? PdvDate { get; set; }
    }
}
