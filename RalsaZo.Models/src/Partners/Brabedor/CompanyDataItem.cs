/*
 * Describes a catalog item: description, type, EAN, category, NCM, cost and unit value.
 */
namespace RalsaZo.Models.Partners.Brabedor
{
    public class CompanyDataItem
    {
        public string ItemDescription { get; set; }
        public string ItemType { get; set; }
        public string EAN { get; set; }
        public string Category { get; set; }
        /// <summary>
        /// NCM is an int here, unlike the string NCM in other models, so leading zeros are dropped.
        /// </summary>
        public int Ncm { get; set; }
        public decimal ItemCost { get; set; }
        public decimal ValueItemUnit { get; set; }
    }
}
