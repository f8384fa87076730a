/*
 * Links an installation and its CNPJ to a partner by PartnerID, with an active flag and a creation
 * timestamp.
 */
using System;

namespace RalsaZo.Models.Partners
{
    public class CompanyPartnerMapping
    {
        public int InstallID { get; set; }
        public string Cnpj { get; set; }
        public int PartnerID { get; set; }
        public bool IsActive { get; set; }
        public DateTime CreatedAt { get; set; }
    }
}
