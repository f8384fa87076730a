/*
 * Holds a webhook's data payload: a status, an error code and message, and optional counts and
 * first/last dates for accounts, balances, portfolios, invoices, tax records, owners and
 * transactions. Nearly every counter and date is nullable, so a field the payload omits stays null
 * rather than 0. The exception is status, which reads 0 when absent. new_invoices is a list of
 * strings rather than a count.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Belvo
{
    public class WebhookData: BaseResponse
    {
        public int? count { get; set; }
        public string type { get; set; }
        public string error_code { get; set; }
        public string error_message { get; set; }
        public int status { get; set; }
        /// <summary>
        /// session, expiry and token_generation_data reuse names from BaseResponse and hide those
        /// members. expiry is int? here but string there, so code holding a WebhookData as a
        /// BaseResponse reads the base string property.
        /// </summary>
        public string session { get; set; }
        public int? expiry { get; set; }
        public TokenGenerationData token_generation_data { get; set; }
        public int? total_accounts { get; set; }
        public int? new_accounts { get; set; }
        public int? total_balances { get; set; }
        public DateTime? first_balance_date { get; set; }
        public DateTime? last_balance_date { get; set; }
        public int? new_balances { get; set; }
        public int? total_portfolios { get; set; }
        public int? new_portfolios { get; set; }
        public int? total_invoices { get; set; }
        public DateTime? first_invoice_date { get; set; }
        public DateTime? last_invoice_date { get; set; }
        public List<string> new_invoices { get; set; }
        public int? total_tax_status { get; set; }
        public DateTime? last_status_change_date { get; set; }
        public int? total_owners { get; set; }
        public int? new_owners { get; set; }
        public int? total_tax_compliance_status { get; set; }
        public int? total_tax_returns { get; set; }
        public int? first_tax_return_year { get; set; }
        public int? last_tax_return_year { get; set; }
        public int? new_tax_returns { get; set; }
        public int? total_transactions { get; set; }
        public int? total_inflow_transactions { get; set; }
        public int? total_outflow_transactions { get; set; }
        public DateTime? first_transaction_date { get; set; }
        public DateTime? last_transaction_date { get; set; }
        public int? new_transactions { get; set; }
    }
}
