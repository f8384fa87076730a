/*
 * Carries an error from a calculation request: its type, title, numeric status, detail and
 * instance.
 */
using System;

namespace RalsaZo.InvoiceIssuer.Models.Fiscal.Response
{
    public class CalculationError
    {
        public string Type { get; set; }
        public string title { get; set; }
        public int status { get; set; }
        public string detail { get; set; }
        public string instance { get; set; }
    }
}
