/*
 * Holds a client's identity, contact, address and tax data for use where an IClientInvoice is
 * expected. It carries both a single Address and an AddressList, plus an optional fidelity account
 * and birthday. It is a plain data record except for EmailNfe, which is derived from Email.
 */
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.Partners.FidelityProgram;
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Sync
{
    public class Client : IClientInvoice
    {
        public string ID { get; set; }

        public string Name { get; set; }

        public string Email { get; set; }

        public string EmailNfe
        {
            get
            {
                return Email;
            }
        }

        /// <summary>
        /// Nothing in this class ties PersonType to which of CPF or CNPJ is filled.
        /// </summary>
        public PersonType PersonType { get; set; }

        public string CPF { get; set; }

        public string CNPJ { get; set; }

        /// <summary>
        /// Address and AddressList are independent properties; setting one does not change the
        /// other.
        /// </summary>
        public ClientAddress Address { get; set; }

        public string Phone { get; set; }

        public string Mobile { get; set; }

        public string IE { get; set; }

        public string IM { get; set; }

        public int? IssDiscount { get; set; }

        public bool IsIssRetained { get; set; }

        public bool IsConsumer { get; set; }

        public int CityID { get; set; }

        public DateTime? Birthday { get; set; }

        public DateTime LastChange { get; set; }

        public int? IcmsContributorTypeID { get; set; }

        public string OfflineID { get; set; }

        /// <summary>
        /// Not initialized here, so it is null until assigned.
        /// </summary>
        public List<ClientAddress> AddressList { get; set; }

        public int ClientTypeID { get; set; }

        public FidelityAccount FidelityAccount { get; set; }

        public int? ClientID { get; set; }
    }
}
