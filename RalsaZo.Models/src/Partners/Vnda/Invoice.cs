/*
 * Carries an invoice's number, series, issue time and key; issued_at holds DateTime.MinValue if it
 * is never assigned.
 */
using System;
namespace RalsaZo.Models.Partners.Vnda
{
    /// <summary>
    /// https://docs.vnda.com.br/reference/get_api-v2-nf-nf-token-1
    /// </summary>
    public class Invoice
    {
        public int number { get; set; }
        public int series { get; set; }
        public DateTime issued_at { get; set; }
        public string key { get; set; }
    }
}
