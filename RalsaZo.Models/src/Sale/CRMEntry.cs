/*
 * Holds one client's contact, document and financial summary data as plain settable properties,
 * with no logic tying the figures together.
 */
using System;

namespace RalsaZo.Models.Sale
{

    public class CRMEntry
    {
        public int ClientID { get; set; }

        public string ClientTypeName { get; set; }

        public bool FinalConsumer { get; set; }
        
        public bool PersonEntityType { get; set; }

        public string OfficialName { get; set; }

        public string Email { get; set; }

        public string Phone { get; set; }

        public string Mobile { get; set; }

        public string CpfCnpj { get; set; }

        /// <summary>
        /// The money fields are independent decimals, and none is computed from another here, so
        /// ExpireTotal, PayTotal or AvailableCredit hold whatever the filler sets.
        /// </summary>
        public decimal Expired { get; set; }

        public decimal ToExpire { get; set; }

        public decimal ExpireTotal { get; set; }

        public decimal Paid { get; set; }

        public decimal ToPay { get; set; }

        public decimal PayTotal { get; set; }

        public decimal Balance { get; set; }

        public decimal Total { get; set; }

        public int Amount { get; set; }

        public decimal UsedCredit { get; set; }

        public decimal CreditLimit { get; set; }

        public decimal AvailableCredit { get; set; }
        /// <summary>
        /// The three last-action fields are nullable, so a client with no recorded action can leave
        /// all of them null.
        /// </summary>
        public DateTime? LastActionDate { get; set; }
        public int? LastActionType { get; set; }
        public int? LastActionID { get; set; }
    }
}
