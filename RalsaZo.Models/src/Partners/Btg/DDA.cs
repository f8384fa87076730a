/*
 * DDA lists authorizations, each with an Owner and a listDebits link made of an href and a method.
 * BaseDDADebit lists debits; each one carries an authorizedDirectDebitId and names a payee and its
 * bank. Only DDA extends BaseResponse, so only it carries the error fields.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Btg
{
    // DDA Para nossa implementação, é o conjunto de débitos a vencer em uma conta corrente
    public class DDA : BaseResponse
    {
        public List<Data> data { get; set; }
    }

    public class Data
    {
        public string authorizedDirectDebitId { get; set; }
        public string status { get; set; }
        public Owner owner { get; set; }
        public _Links links { get; set; }
    }

    public class _Links
    {
        public listDebits listDebits { get; set; }
    }

    public class listDebits
    {
        public string href { get; set; }
        public string method { get; set; }
    }

    // Bffs Call Debts
    public class BaseDDADebit
    {
        public List<DDADebit> data { get; set; }
    }

    public class DDADebit
    {
        public string debitId { get; set; }
        public string authorizedDirectDebitId { get; set; }
        public string status { get; set; }
        /// <summary>
        /// Decimal, as in the webhook Debits type, so cents are kept.
        /// </summary>
        public decimal amount { get; set; }
        /// <summary>
        /// dueDate and expirationDate are strings, so sorting or comparing them needs parsing
        /// first.
        /// </summary>
        public string dueDate { get; set; }
        public string expirationDate { get; set; }
        public string digitableLine { get; set; }
        public DebitPayee payee { get; set; }
    }

    public class DebitPayee
    {
        public string taxId { get; set; }
        public string fantasyName { get; set; }
        public string socialName { get; set; }
        public DebitBank bank { get; set; }
    }

    public class DebitBank
    {
        public string code { get; set; }
        public string name { get; set; }
    }
}
