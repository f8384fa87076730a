/*
 * Builds a customer block from a Financial.Billet, copying name, email, tax document and address
 * fields one by one; a null billet throws.
 */
using System.Text.RegularExpressions;

namespace RalsaZo.Models.Partners
{
    public class MoipCustomer
    {
        public string OwnId { get; set; }
        public string Fullname { get; set; }
        public string Email { get; set; }
        public MoipTaxDocument TaxDocument { get; set; }
        public MoipAddress ShippingAddress { get; set; }

        public MoipCustomer(RalsaZo.Models.Financial.Billet billet)
        {
            OwnId = billet.ClientID.ToString();
            Fullname = billet.Name;
            Email = billet.Email;
            TaxDocument = new MoipTaxDocument();
            // Picks CNPJ when the document has at least 14 digits after every non-digit is
            // stripped, else CPF; e.g. "12.345.678/0001-90" has 14 digits and gives CNPJ,
            // "123.456.789-09" has 11 and gives CPF, and a null or blank document also gives CPF.
            // Number keeps the unstripped text.
            TaxDocument.Type = (!string.IsNullOrWhiteSpace(billet.Document) && Regex.Replace(billet.Document, @"[^\d]", "").Length >= 14) ? "CNPJ" : "CPF";
            TaxDocument.Number = billet.Document;
            ShippingAddress = new MoipAddress();
            ShippingAddress.Street = billet.Street;
            ShippingAddress.StreetNumber = billet.Number;
            ShippingAddress.Complement = billet.Complement;
            ShippingAddress.District = billet.District;
            ShippingAddress.City = billet.City;
            ShippingAddress.State = billet.State;
            ShippingAddress.ZipCode = billet.Zipcode;
        }
    }
}
