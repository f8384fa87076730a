/*
 * A data holder for one install record. DeletedDate and DeleteReason are null on records that
 * carry no deletion.
 */
using System;
namespace RalsaZo.Models.RalsaZoMain
{
    public class Install
    {
        public int InstallID { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Domain { get; set; }
        public string Token { get; set; }
        public string ExternalCode { get; set; }
        public DateTime? DeletedDate { get; set; }
        public string DeleteReason { get; set; }
        public string Company { get; set; }
    }
}
