/*
 * Pairs an install ID and a user ID with a single DateTime.
 */
using System;

namespace RalsaZo.Models.Security
{
    public class UserLogin
    {
        public int InstallID { get; set; }

        public int UserID { get; set; }

        public DateTime Date { get; set; }
    }
}
