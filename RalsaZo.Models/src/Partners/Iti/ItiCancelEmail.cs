/*
 * Holds the install id, date, reason and user name of an Iti cancellation.
 */
using System;

namespace RalsaZo.Models.Partners.Iti
{
    public class ItiCancelEmail
    {
        public int InstallID { get; set; }
        public DateTime Date { get; set; }
        public string Reason { get; set; }
        public string UserName { get; set; }
    }
}
