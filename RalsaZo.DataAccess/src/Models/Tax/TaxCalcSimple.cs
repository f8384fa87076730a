/*
 * Simplified tax data: a decimal aliquot, text for barcode, Cst and name, a list of Ncm entries
 * and one TaxTribute.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Tax
{
    public class TaxCalcSimple
    {
        public decimal Aliquot { get; set; }
        public string Barcode { get; set; }
        public string Cst { get; set; }
        public string Name { get; set; }
        public List<Ncm> Ncm { get; set; }
        public RalsaZo.Models.Fiscal.TaxTribute TaxTribute { get; set; }
    }
}
