/*
 * Plain record for one install's domain, optional deletion date, alternative and official names,
 * Cnpj and a main-entry flag.
 */
using System;

namespace RalsaZo.Models.Security
{
    public class DomainInfoAll
    {
        public int InstallID { get; set; }
        public string Domain { get; set; }
        public DateTime? DeletedDate { get; set; }

        public string AlternativeName { get; set; }
        public string Cnpj { get; set; }
        public string OfficialName { get; set; }
        public bool IsMain { get; set; }
    }
}
