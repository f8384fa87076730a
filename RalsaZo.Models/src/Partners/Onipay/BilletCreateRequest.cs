using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Onipay
{
    /// <summary>
    /// Billet create
    /// </summary>
    public class BilletCreateRequest
    {

        /// <summary>
        /// Invoice amount
        /// </summary>
        public decimal amount { get; set; }

        /// <summary>
        /// Invoice template uuid
        /// </summary>
        public string invoiceTemplateUUID { get; set; }

        /// <summary>
        /// Invoice key
        /// </summary>
        public string transactionUUID { get; set; }

        /// <summary>
        /// Payment origin
        /// </summary>
        public string originUUID { get; set; }

        /// <summary>
        /// Payment destination
        /// </summary>
        public string destinationUUID { get; set; }

        /// <summary>
        /// Due date
        /// </summary>
        public string dateDue { get; set; }

        /// <summary>
        /// Due date for displaying
        /// </summary>
        public string dateDueDisplay { get; set; }

        /// <summary>
        /// Invoice mount to display
        /// </summary>
        public int amountDisplay { get; set; }

        /// <summary>
        /// <para>1: Authorization</para>
        /// <para>2: Credit</para>
        /// <para>3: Debit</para>
        /// <para>31: Account Statement</para>
        /// <para>32: Debt action</para>
        /// <para>33: Agreement</para>
        /// <para>34: Agreement installment</para>
        /// </summary>
        public int transactionType { get; set; }

        /// <summary>
        /// Account statement UUID
        /// </summary>
        public string statementUUID { get; set; }

        /// <summary>
        /// Debt UUID
        /// </summary>
        public string debtUUID { get; set; }

        /// <summary>
        /// Agreement UUID
        /// </summary>
        public string agreementUUID { get; set; }

        /// <summary>
        /// Agreement installment UUID
        /// </summary>
        public string agreementInstallmentUUID { get; set; }

        /// <summary>
        /// Change callback URL
        /// </summary>
        public string callBackInvoiceInfoURL { get; set; }

        /// <summary>
        /// Billing description
        /// </summary>
        public string softDescriptor { get; set; }

        /// <summary>
        /// Carrier reference
        /// </summary>
        public string externalReference { get; set; }

        /// <summary>
        /// Extra params
        /// </summary>
        public List<ExtraTransactionParameter> extraTransactionParameters { get; set; }
    }
}
