using System;

namespace RalsaZo.Models.Tax
{
    public class ExportTaxCalc
    {
        public int InvoiceModelID { get; set; }
        public int ItemID { get; set; }
        public int ItemTypeID { get; set; }
        public int StateDestinationID { get; set; }
        public int TaxCalcID { get; set; }
        public int TaxCfopID { get; set; }
        public int TaxClassID { get; set; }
        public int TaxNcmCodeID { get; set; }
        public int TaxRegimeID { get; set; }
        public int TaxTributeID { get; set; }
        public DateTime ValidateEnd { get; set; }
        public DateTime ValidateStart { get; set; }
    }
}
