/*
 * Carries one payment entry of an event as strings, plus two flags that tell whether the payer and
 * receiver subgroups are present.
 */
namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    public class EventPayment
    {
        public string IndPag { get; set; }
        public string TPag { get; set; }
        public string XPag { get; set; }
        public string VPag { get; set; }
        public string DPag { get; set; }
        public string CNPJPag { get; set; }
        public string UFPag { get; set; }
        public string CNPJIF { get; set; }
        public string TBand { get; set; }
        public string CAut { get; set; }
        public string CNPJReceb { get; set; }
        public string UFReceb { get; set; }
        /// <summary>
        /// True whenever CNPJPag is non-empty; the receiver flag below does the same with
        /// CNPJReceb, so the other fields of each subgroup do not affect them.
        /// </summary>
        public bool TemSubgrupoPagador
        {
            get { return !string.IsNullOrEmpty(this.CNPJPag); }
        }
        public bool TemSubgrupoRecebedor
        {
            get { return !string.IsNullOrEmpty(this.CNPJReceb); }
        }
    }
}
