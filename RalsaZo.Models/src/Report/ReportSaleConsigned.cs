/*
 * Row shape for a consigned sale: order and client identifiers, client contact details, product,
 * order and consignment dates, and total price and cost. Both dates are non-nullable.
 */
using System;

namespace RalsaZo.Models.Report
{
    public class ReportSaleConsigned
    {
        public int OrderId { get; set; }

        public int ClientId { get; set; }

        public string Product { get; set; }

        public string ClientName { get; set; }

        public DateTime OrderDate { get; set; }

        public DateTime ConsignmentDate { get; set; }

        public string Contact { get; set; }

        public string Email { get; set; }

        public decimal TotalPrice { get; set; }

        public decimal TotalCost { get; set; }
    }//ReportSaleConsigned


}//NameSpace
