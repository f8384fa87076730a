/*
 * Reply to a WhatsApp send: the id of a mailing file and the sale orders notified, listed by id
 * and phone. The local BaseResponse reuses the Error type from the Zendesk WhatsApp namespace,
 * which is why that using is present.
 */
using System.Collections.Generic;
using RalsaZo.Models.Partners.Zendesk.WhatsApp;

namespace RalsaZo.Models.Partners.Mundiale.WhatsApp
{
    public class ResponseSendWhatsApp
    {
        public string idMailingFile {  get; set; }
        public List<SaleOrdersNotified> saleOrdersNotified { get; set; }
    }

    public class SaleOrdersNotified
    {
        public int id { get; set; }
        public string phone { get; set; }
    }

    public class BaseResponse
    {
        public Error? error { get; set; }
    }
}
