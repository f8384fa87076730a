/*
 * Credential record for PelroTec: client document, name and e-mail, an optional order id, the
 * order date, a credential type and an item list.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.PelroTec
{
    public class Credential
    {
        public String CredentialId { get; set; }

        public String ClientDocument { get; set; }

        public String Name { get; set; }

        public String Email { get; set; }

        public int? OrderID { get; set; }

        /// <summary>
        /// Not nullable, unlike LorlatixApiCredential.orderDate, so an unset date reads as
        /// DateTime.MinValue.
        /// </summary>
        public DateTime OrderDate { get; set; }

        public CredentialTypeEnum CredentialType { get; set; }

        public List<CredentialItems> Items { get; set; }
    }
}
