/*
 * Plain data record for a named payment type with cash, TEF, online and active flags, ECF code and
 * alias, and its payment conditions.
 */
using RalsaZo.Models.Partners;
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Sync
{
    public class PaymentType
    {
        public string ID { get; set; }

        public string Name { get; set; }

        public bool IsCash { get; set; }

        public bool IsTEF { get; set; }

        public bool IsOnline { get; set; }

        public string ECFCode { get; set; }

        public string ECFAlias { get; set; }

        public bool IsActive { get; set; }

        /// <summary>
        /// Not initialized here, so it is null until assigned.
        /// </summary>
        public virtual List<PaymentCondition> PaymentConditionList { get; set; }

        /// <summary>
        /// Nullable, so a payment type may have no partner set.
        /// </summary>
        public PartnersEnum? PartnerID { get; set; }

        public DateTime LastChange { get; set; }
    }
}
