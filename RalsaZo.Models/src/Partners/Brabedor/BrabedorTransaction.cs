/*
 * Flattens one sold item into mostly string fields. These cover the selling company's IDs, names,
 * document and zipcode, the client's name, document and zipcode, and the item's barcode, name, NCM
 * and sale value.
 */
namespace RalsaZo.Models.Partners.Brabedor
{
    public class BrabedorTransaction
    {
        public int CompanyID { get; set; }
        public int SaleID { get; set; }
        public string CompanyAlternativeName { get; set; }
        public string CompanyOfficialName { get; set; }
        public string CompanyDocument { get; set; }
        public string CompanyZipcode { get; set; }
        public string ClientName { get; set; }
        public string ClientDocument { get; set; }
        public string ClientZipcode { get; set; }
        public string ItemBarcode { get; set; }
        public string ItemName { get; set; }
        public string ItemNCM { get; set; }
        /// <summary>
        /// Sale value, date and time are strings, so whoever fills or reads this object does any
        /// formatting or parsing.
        /// </summary>
        public string ItemSaleValue { get; set; }
        public string Date { get; set; }
        public string Time { get; set; }
    }
}
