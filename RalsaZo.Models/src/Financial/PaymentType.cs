/*
 * Payment type data keyed by PaymentTypeID, with display and ordering fields, several capability
 * flags, and contract start and end dates. PaymentConditions lists PaymentCondition rows, each of
 * which also carries a PaymentTypeID. PartnerID uses the nullable PartnersEnum, the same type as
 * FinancialAccount.Partner.
 */
using RalsaZo.Models.Partners;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace RalsaZo.Models.Financial
{
	public class PaymentType
	{
        [Key]
        public int PaymentTypeID { get; set; }
        public string Name { get; set; }
        public string EcfAlias { get; set; }
        public bool Active { get; set; }
        public bool IsPaymentReturn { get; set; }
        public bool IsExchange { get; set; }
        public bool IsDeposit { get; set; }
        public string IcoImage { get; set; }
        public bool IsPdv { get; set; }
        public int Order { get; set; }
        public int OrderExchange { get; set; }
        public bool IsTef { get; set; }
        public string Code { get; set; }
        public int WaitingPeriod { get; set; }
        public bool IsPreDefined { get; set; }
        public bool IsOnline { get; set; }
        public string PaymentTypePay { get; set; }
        /// <summary>
        /// Both contract dates are non-nullable, so unset dates read as DateTime's default.
        /// </summary>
        public DateTime StartContract { get; set; }
        public DateTime EndContract { get; set; }
        public PartnersEnum? PartnerID { get; set; }

        public List<PaymentCondition> PaymentConditions { get; set; }
    }

}
