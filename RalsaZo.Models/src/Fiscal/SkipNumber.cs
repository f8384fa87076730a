/*
 * Describes a numbering skip request: environment, state and city codes, model, CNPJ, serie, start
 * and end numbers, justification, year and a homologation flag.
 */
namespace RalsaZo.Models.Fiscal
{
    public class SkipNumber
    {
        #region Properties

        public int Environment { get; set; }

        public int StateCode { get; set; }

        public int CityCode { get; set; }

        public int InvoiceModel { get; set; }

        public string Cnpj { get; set; }

        public string InvoiceSerie { get; set; }

        /// <summary>
        /// Start and end numbers are strings, so this class does not check that start is not above
        /// end.
        /// </summary>
        public string StartNumber { get; set; }

        public string EndNumber { get; set; }

        public string Justification { get; set; }

        public string Year { get; set; }

        /// <summary>
        /// Nullable, so null differs from false.
        /// </summary>
        public bool? IsHomologSkipNumber { get; set; }

        #endregion
    }
}
