/*
 * Date-range request with internal access by default; its constructor sets date_to to the local
 * current date and date_from to fifteen days earlier, both as yyyy-MM-dd.
 */
using System;

namespace RalsaZo.Models.Partners.Belvo
{
    class ReceivableTransactionListRequest
    {
        //YYYY-MM-DD
        public string date_from { get; set; }
        public string date_to { get; set; }
        public ReceivableTransactionListRequest ()
        {
            DateTime today = DateTime.Now; 
            this.date_from = today.AddDays(-15).ToString("yyyy-MM-dd");
            this.date_to = today.ToString("yyyy-MM-dd");
        }
    }
}
