/*
 * Records whether a user accepted, when they did, and the user's id.
 */
namespace RalsaZo.Models.Partners.Vivo
{
    using System;

    public class VivoAccount
    {
        public bool Accept { get; set; }

        public DateTime DateAccept { get; set; }

        public int UserID { get; set; }
    }
}
