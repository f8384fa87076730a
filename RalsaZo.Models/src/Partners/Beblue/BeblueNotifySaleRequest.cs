/*
 * Notify-sale shapes: the request wraps store, terminal and sale reference data, and the reply
 * returns SaleId, Status and Nsu.
 */
namespace RalsaZo.Models.Partners.Beblue
{
    public class BeblueNotifySaleRequest
    {
        public BeblueNotifySaleSend NotifySale { get; set; }
    }

    /// <summary>
    /// Public fields, not properties, unlike the other shapes in this file.
    /// </summary>
    public class BeblueNotifySaleSend
    {
        public string storeKey;
        public string terminalId;
        public string saleReference;
        public string metadata;
        public bool completed;
    }

    public class BeblueNotifySaleReceive
    {
        public string SaleId { get; set; }
        public string Status { get; set; }
        public string Nsu { get; set; }
    }
}
