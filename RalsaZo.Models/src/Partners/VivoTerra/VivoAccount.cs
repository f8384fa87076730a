/*
 * Holds a user's acceptance flag and when it was given, plus an empty event type.
 */
using System;


namespace RalsaZo.Models.Partners.VivoTerra
{
    public class VivoAccount
    {
        public bool Accept { get; set; }
        public DateTime DateAccept { get; set; }
        public int UserID { get; set; }
    }

    public class VivoInstallationEvent
    {
    }
}
