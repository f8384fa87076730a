/*
 * Models a company's account application (Company) and its partners, which are either individuals
 * (IndividualPartner) or companies (LegalEntityPartner), each with a sequence number. Company
 * tracks request progress through AccountRequestStatus, holds the holder and account ids, an
 * e-mail timestamp and uploaded document file names. Each class overrides ToString to give a text
 * dump of its key fields. The partner dumps end in a newline, so several can be concatenated one
 * per line.
 */
using System;
using System.Linq;
using System.Text;

namespace RalsaZo.Models.Partners.Brinks
{
    public class Company
    {
        public string CNPJ { get; set; }
        public string CorporateName { get; set; }
        public string TradeName { get; set; }
        public DateTime? OpeningDate { get; set; }
        public string ZipCode { get; set; }
        public string Address { get; set; }
        public string Complement { get; set; }
        public string Number { get; set; }
        public string District { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Mobile { get; set; }
        public string Email { get; set; }
        public DateTime AccountRequestedDate { get; set; }
        public string RepresentativeName { get; set; }
        public string RepresentativeCPF { get; set; }
        public string RepresentativeCelular { get; set; }
        public string RepresentativeEmail { get; set; }
        public string AnnualBillingRange { get; set; }
        public DateTime? EmailTimeStamp { get; set; }
        public AccountRequestStatus AccountRequestStatus { get; set; }
        public string AccountHolderId { get; set; }
        public string AccountId { get; set; }
        public string ArticleOfAssociationFileName { set; get; }
        public string StatutoryAgentDocumentFileName { set; get; }

        public string HowKnowBrinks { get; set; }

        /// <summary>
        /// Builds the dump in a StringBuilder presized to 1200 characters. Only identity, dates,
        /// representative and holder id are written, so address, company mobile and e-mail, billing
        /// range, status and file name fields never appear.
        /// </summary>
        public override string ToString()
        {
            StringBuilder retStr = new StringBuilder(1200);

            retStr.Append("CNPJ: " + this.CNPJ + "  ");
            retStr.Append("CompanyName: " + this.CorporateName + "  ");
            retStr.Append("TradeName: " + this.TradeName + "  ");
            // A null OpeningDate prints the word null and the cast is skipped; a set date prints
            // as yyyy-MM-dd.
            retStr.Append("OpeningDate: " + (this.OpeningDate == null ? "null" : ((DateTime)this.OpeningDate).ToString("yyyy-MM-dd")));
            // AccountRequestedDate is non-nullable, so an unset value prints DateTime's default
            // rather than null.
            retStr.Append("AccountRequestedDate: " + this.AccountRequestedDate.ToString("yyyy-MM-dd"));
            retStr.Append("RepresentativeName: " + this.RepresentativeName + "  ");
            retStr.Append("RepresentativeCPF: " + this.RepresentativeCPF + "  ");
            retStr.Append("RepresentativeCelular: " + this.RepresentativeCelular + "  ");
            retStr.Append("RepresentativeEmail: " + this.RepresentativeEmail + "  ");
            retStr.Append("EmailTimeStamp: " + (this.EmailTimeStamp == null ? "null" : ((DateTime)this.EmailTimeStamp).ToString("yyyy-MM-dd hh:mm:ss")));
            // ?? turns a missing holder id into the text null, matching how the nullable dates
            // print.
            retStr.Append("AccountHolderID: " + (this.AccountHolderId ?? "null"));


            return retStr.ToString();
        }
    }

    public class IndividualPartner
    {
        public string Name { get; set; }
        public string CPF { get; set; }
        public string Country { get; set; }
        public string CitizenShip { get; set; }
        public int sequence { get; set; }

        /// <summary>
        /// Writes CPF, name, country and citizenship, each followed by two spaces, then AppendLine
        /// adds the platform newline so the result always ends a line.
        /// </summary>
        public override string ToString()
        {
            StringBuilder retStr = new StringBuilder();
            retStr.Append("CPF: " + this.CPF + "  ");
            retStr.Append("Name: " + this.Name + "  ");
            retStr.Append("Country: " + this.Country + "  ");
            retStr.Append("CitizenShip: " + this.CitizenShip + "  ");
            retStr.AppendLine("");

            return retStr.ToString();
        }
    }

    public class LegalEntityPartner
    {
        public string CompanyName { get; set; }
        public string CNPJ { get; set; }
        public string Country { get; set; }
        public string CitizenShip { get; set; }
        /// <summary>
        /// Newtonsoft skips sequence when serializing or deserializing this class.
        /// IndividualPartner.sequence has no such attribute and is included.
        /// </summary>
        [Newtonsoft.Json.JsonIgnoreAttribute]
        public int sequence { get; set; }

        public override string ToString()
        {
            StringBuilder retStr = new StringBuilder();
            retStr.Append("CNPJ: " + this.CNPJ + "  ");
            retStr.Append("CompanyName: " + this.CompanyName + "  ");
            retStr.Append("Country: " + this.Country + "  ");
            retStr.Append("CitizenShip: " + this.CitizenShip + "  ");
            retStr.AppendLine("");

            return retStr.ToString();
        }
    }
}
