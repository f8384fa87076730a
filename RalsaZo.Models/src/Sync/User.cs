/*
 * Login account for sync with a string ID, an optional OperatorID and Number, and two password
 * fields, Password and ShortPassword, with nothing here keeping them in step.
 */
using System;

namespace RalsaZo.Models.Sync
{
    public class User
    {
        public string ID { get; set; }
        public int? OperatorID { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public bool IsAdmin { get; set; }
        public int? Number { get; set; }
        public string ShortPassword { get; set; }
        public DateTime? SyncDate { get; set; }
        public DateTime LastChange { get; set; }
    }
}
