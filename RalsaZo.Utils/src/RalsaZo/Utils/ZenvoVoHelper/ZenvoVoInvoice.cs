namespace RalsaZo.Utils.ZenvoVoHelper
{
    /// <summary>
    /// Invoice as the ZenvoVo issuer service receives it.
    /// </summary>
    public class ZenvoVoInvoice
    {
        public int id_invoice_model { get; set; }
    }
}
