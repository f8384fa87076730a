/*
 * Billet date and amount payload, filled by its constructor.
 */
using System;

namespace RalsaZo.Models.Partners.Linker
{
    public class InformationBillet
    {
        public string dueDate { set; get; }
        public string date { set; get; }
        public decimal? amount { set; get; }
        public decimal? amountPerDay { set; get; }

        /// <summary>
        /// Writes the date to both dueDate and date as yyyy-MM-dd, and the amount to both amount
        /// and amountPerDay. A null date yields empty strings.
        /// </summary>
        public InformationBillet(DateTime? date, decimal? amount)
        {
            this.dueDate = date?.ToString("yyyy-MM-dd") ?? string.Empty;
            this.date = date?.ToString("yyyy-MM-dd") ?? string.Empty;
            this.amount = amount;
            this.amountPerDay = amount;
        }
    }
}
