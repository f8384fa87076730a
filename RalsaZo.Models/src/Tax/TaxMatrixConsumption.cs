/*
 * Consumption tax matrix entry for a tax regime and classification. It keeps both the current and
 * the original classification ids and codes, along with active, homologation and system flags and
 * an exception type. It owns lists of aliquotes, rules, products and NCMs plus a CFOP, and its
 * aliquotes and rules point back to it through TaxMatrixConsumptionID. The IBS, CBS and IS rates
 * are single decimals kept beside the per-city list, and StateName, BarcodeProduct, NcmCode and
 * CfopName are flat strings.
 */
using System.Collections.Generic;
using RalsaZo.Models.Catalog;

namespace RalsaZo.Models.Tax
{
    public class TaxMatrixConsumption
    {
        public int TaxMatrixConsumptionID { get; set; }
        public int TaxRegimeID { get; set; }
        public string TaxRegimeName { get; set; }
        public int TaxClassificationID { get; set; }
        public int OriginalTaxClassificationID { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
        public bool IsHomologation { get; set; }
        public bool IsSystem { get; set; }
        public string TaxClassificationCode { get; set; }
        public string OriginalTaxClassificationCode { get; set; }
        public int TaxExceptionTypeID { get; set; }
        public List<Aliquote> AliquoteList { get; set; }
        public List<TaxRule> TaxRuleList { get; set; }
        public List<Item> ProductList { get; set; }
        public List<Ncm> NcmList { get; set; }
        public TaxCfop TaxCfop { get; set; }
        public decimal IBSAliquote { get; set; }
        public decimal CBSAliquote { get; set; }
        public decimal ISAliquote { get; set; }
        public string StateName { get; set; }
        public string BarcodeProduct { get; set; }
        public string NcmCode { get; set; }
        public string CfopName { get; set; }
    }
}
