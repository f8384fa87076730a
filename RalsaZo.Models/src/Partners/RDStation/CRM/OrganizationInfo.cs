/*
 * Gathers an organization's identity, address, status and usage figures in one flat record, keyed
 * by RDStationID and a long InstallID. Its dates are non-nullable, so an unknown date reads as
 * DateTime.MinValue; counts are int and money totals are decimal.
 */
using System;
using RalsaZo.Models.Partners.RDStation.CRM;

namespace RalsaZo.Models.Partners.RDStation.CRM
{
    public class OrganizationInfo
    {
        public string RDStationID { get; set; }
        public string Company { get; set; }
        public long InstallID { get; set; }
        public string Domain { get; set; }
        public DateTime InstallDate { get; set; }
        public string Cnpj { get; set; }
        public string Phone { get; set; }
        public string Mobile { get; set; }
        public string Source { get; set; }
        public string Segment { get; set; }
        public bool Active { get; set; }
        public bool SuportePremium { get; set; }
        public string ZipCode { get; set; }
        public string Address { get; set; }
        public string Number { get; set; }
        public string Complement { get; set; }
        public string Quarter { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Status { get; set; }
        public DateTime StatusDate { get; set; }
        public int UserCount { get; set; }
        public DateTime LastLogin { get; set; }
        public int TotalAccess { get; set; }
        /// <summary>
        /// Totals use the Decimal alias, so cents stay exact, while the int counts beside them hold
        /// whole numbers only.
        /// </summary>
        public Decimal TotalPurchase { get; set; }
        public Decimal TotalValueNF { get; set; }
        public Decimal TotalValueOrderERP { get; set; }
        public int TotalUse { get; set; }
        public Decimal TotalValueSale { get; set; }
    } 
}
