/*
 * Adds a date window to the link of BaseRequest; the constructor sets date_to to the local current
 * date and date_from to fifteen days earlier, both yyyy-MM-dd, and callers may overwrite either.
 */
using RalsaZo.Models.Partners.Belvo;
using System;

namespace RalsaZo.Models.Partners.Belvo
{
    public class TransactionListRequest: BaseRequest
    {
        public string date_from { get; set; }
        public string date_to { get; set; }

        public TransactionListRequest(): base()
        {
            DateTime today = DateTime.Now;
            this.date_from = today.AddDays(-15).ToString("yyyy-MM-dd");
            this.date_to = today.ToString("yyyy-MM-dd");
        }
    }
}
