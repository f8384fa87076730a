/*
 * One Linker statement entry with amounts, exchange data, establishment details, and transfer
 * origin and destination.
 */
namespace RalsaZo.Models.Partners.Linker
{
    public class LinkerExtract
    {
        /// <summary>
        /// Every field is a string, amounts and timestamps included, so any arithmetic or date
        /// handling needs parsing by the caller.
        /// </summary>
        public string datetime { get; set; }
        /// <summary>
        /// value_usd, value_brl, value_iof and value_fee are separate strings; nothing here relates
        /// them to one another.
        /// </summary>
        public string value_usd { get; set; }
        public string value_brl { get; set; }
        public string value_iof { get; set; }
        public string value_fee { get; set; }
        public string value_usd_exchange { get; set; }
        public string date_usd_exchange { get; set; }
        public string authorization_code { get; set; }
        public string currency { get; set; }
        public string status { get; set; }
        public string transaction_type { get; set; }
        public string establishment_official_name { get; set; }
        public string establishment_fantasy_name { get; set; }
        public string establishment_location { get; set; }
        public string establishment_category { get; set; }
        public string type { get; set; }
        public string name_origin { get; set; }
        /// <summary>
        /// The origin side carries only name, branch and bank number, while the destination has
        /// name, account and branch.
        /// </summary>
        public string bank_branch_number_origin { get; set; }
        public string bank_number { get; set; }
        public string name_destination { get; set; }
        public string bank_account_destination { get; set; }
        public string bank_branch_destination { get; set; }
        public string cpf_or_cnpj_favored { get; set; }
        public string ddd { get; set; }
        public string phone_number { get; set; }
        public string origin { get; set; }
        public string partner_category { get; set; }
    }
}
