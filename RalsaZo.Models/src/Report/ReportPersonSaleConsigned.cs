/*
 * Wraps a single Client reference, which stays null until assigned.
 */
namespace RalsaZo.Models.Report
{
    public class ReportPersonSaleConsigned
    {
        public Models.Person.Client Client { get; set; }

    }
}
