/*
 * Plain data record for a PBM authorization: type, auth ID, invoice fields, Nsu, receipt texts,
 * and auth and cancel data strings, where the receipt list starts null.
 */
using RalsaZo.Models.Sale;
using System.Collections.Generic;

namespace RalsaZo.Models.Sync
{
    public class PBMAuth
    {
        public PBMTypes PBMType { get; set; }

        public string PBMAuthID { get; set; }

        public string InvoiceDanfe { get; set; }

        public int InvoiceModel { get; set; }

        public string Nsu { get; set; }

        public List<string> Receipts { get; set; }

        public string AuthData { get; set; }

        public string CancelData { get; set; }
    }
}
