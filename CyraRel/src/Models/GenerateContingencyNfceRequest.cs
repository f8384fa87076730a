/*
 * Inputs for building a contingency NFC-e. It holds the request string, operation, PDV and
 * company, the tax calculations, and the transaction natures with their CFOP mappings and CFOP
 * items. It also holds IBPT tax rows, an emission code, extra text, the contingency date and
 * reason, and a production flag.
 */
using System;
using System.Collections.Generic;

namespace CyraRel.Models
{
    public class GenerateContingencyNfceRequest : BaseRequest
    {
        public string RequestString { get; set; }

        public int OmegaID { get; set; }

        public RalsaZo.Models.Sync.Operation Operation { get; set; }

        public RalsaZo.Models.Sync.Pdv Pdv { get; set; }

        public RalsaZo.Models.Sync.Company Company { get; set; }

        public List<RalsaZo.Models.Sync.TaxCalculation> ListTaxCalc { get; set; }

        public List<RalsaZo.Models.Sync.TransactionNature> ListTransactionNature { get; set; }

        public List<RalsaZo.Models.Sync.TransactionNatureTaxCfop> ListTransactionNatureTaxCFOP { get; set; }

        public List<RalsaZo.Models.Sync.TransactionNatureTaxCfopItem> ListTransactionNatureTaxCFOPItem { get; set; }

        public List<RalsaZo.Models.Sync.TaxIBPT> ListTaxIBPT { get; set; }

        public int EmissionCode { get; set; }

        public string AdditionalInformation { get; set; }

        /// <summary>
        /// Nullable, so the contingency date may be left unset.
        /// </summary>
        public DateTime? ContigencyDate { get; set; }

        public string ContigencyReason { get; set; }

        public bool IsProduction { get; set; }
    }
}
