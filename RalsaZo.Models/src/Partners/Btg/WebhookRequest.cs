/*
 * Holds a webhook message: a Guid id, an Event string and one WebhookData. WebhookData extends
 * BaseResponse and gathers transaction, balance, direct-debit and payload fields into one class,
 * so any field a message omits stays null.
 */
using System;

namespace RalsaZo.Models.Partners.Btg
{
    public class WebhookRequest
    {
        public Guid webhookId { get; set; }
        /// <summary>
        /// Lowercase event is a C# keyword, so it cannot be used as this property name without @.
        /// </summary>
        public string Event { get; set; }
        public WebhookData data { get; set; }
    }

    public class Owner
    {
        public string taxId { get; set; }
        public string name { get; set; }
    }

    public class WebhookData : BaseResponse
    {
        public string accountId { get; set; }
        /// <summary>
        /// Nullable, so a message without a date or amount reads as null, not DateTime.MinValue or
        /// 0.
        /// </summary>
        public DateTime? date { get; set; }
        public string creditDebitIndicator { get; set; }
        public decimal? amount { get; set; }
        public string currency { get; set; }
        public string transactionId { get; set; }
        public string type { get; set; }
        public string reason { get; set; }
        public RelatedParty relatedParty { get; set; }
        public Payload payload { get; set; }
        public string description { get; set; }
        public string directDebitId { get; set; }
        public Owner owner { get; set; }
        public string status { get; set; }
        public System.Collections.Generic.List<Debits> debits { get; set; }
        public Available available { get; set; }
    }

    public class Debits
    {
        /// <summary>
        /// Debits repeats DDADebit field for field, except that it has id in place of debitId and
        /// no authorizedDirectDebitId. Payee and Bank likewise repeat DebitPayee and DebitBank.
        /// </summary>
        public string id { get; set; }
        public decimal amount { get; set; }
        public string dueDate { get; set; }
        public string expirationDate { get; set; }
        public string digitableLine { get; set; }
        public string status { get; set; }
        public Payee payee { get; set; }
    }

    public class Payee
    {
        public string taxId { get; set; }
        public string socialName { get; set; }
        public string fantasyName { get; set; }
        public Bank bank { get; set; }
    }

    public class Payload
    {
        public string txId { get; set; }
        public string endToEndId { get; set; }
    }

    public class Bank
    {
        public string code { get; set; }
        public string name { get; set; }
    }
}
