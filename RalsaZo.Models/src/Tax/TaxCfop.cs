/*
 * Describes one CFOP entry tied to a transaction nature. It holds the entry's own ID and the link
 * IDs, its code, short and extended names, the nested TransactionNature and a set of flags for
 * document and operation kinds.
 */
namespace RalsaZo.Models.Tax
{
    public class TaxCfop
    {
        public int TaxCfopID { get; set; }
        public int TransactionNatureTaxCfopID { get; set; }
        public int TransactionNatureID { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string NameExtended { get; set; }
        public bool IsNfce { get; set; }
        public bool IsCfe { get; set; }
        public bool IsMain { get; set; }
        public bool IsDevolution { get; set; }
        public bool IsTransportation { get; set; }
        public bool IsReturn { get; set; }
        public bool IsSend { get; set; }
        public bool IsAnnul { get; set; }
        public bool IsCfopST { get; set; }
        /// <summary>
        /// Unlike the other flags this one is nullable, so besides true and false it can also stay
        /// unset.
        /// </summary>
        public bool? IsCfopSale { get; set; }
        /// <summary>
        /// This is an int, not a bool, so it can hold values other than 0 and 1.
        /// </summary>
        public int IsCombustible { get; set; }
        public bool InReturnAccessKey { get; set; }
        public TransactionNature TransactionNature { get; set; }
    }
}
