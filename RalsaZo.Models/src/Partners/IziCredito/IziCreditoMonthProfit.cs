/*
 * Pairs a date with the total profit recorded for it.
 */
using System;

namespace RalsaZo.Models.Partners.IziCredito
{
    public class IziCreditoMonthProfit
    {
        public DateTime DateProfit { get; set; }
        public decimal TotalProfit { get; set; }
    }
}
