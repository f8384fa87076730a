/*
 * Gathers account, company and address data in one request. It covers lead and install IDs, name,
 * email, login and password in both plain and encrypted fields, domain and social IDs, company
 * registration and tax data, address with IBGE city code, phones, segment and source, a CNAE list
 * and tokens.
 */
using RalsaZo.Common.Models;
using System;

namespace RalsaZo.Models.Register
{
    public class CreateRequest
    {
        public Int32 RegisterLeadID { get; set; }
        public String ExternalCode { get; set; }
        public String Name { get; set; }
        public String Email { get; set; }
        public String Login { get; set; }
        public String Password { get; set; }
        public String Domain { get; set; }
        public String FacebookID { get; set; }
        public String GplusID { get; set; }
        public String Cnpj { get; set; }
        public String OfficialName { get; set; }
        public String AlternativeName { get; set; }
        public DateTime? Since { get; set; }
        public Boolean UseSimpleTax { get; set; }
        public Boolean Active { get; set; }
        public String StreetName { get; set; }
        public String StreetNumber { get; set; }
        public String AddressComplement { get; set; }
        public String Quarter { get; set; }
        public String City { get; set; }
        /// <summary>
        /// Int32, so an unset city code reads 0.
        /// </summary>
        public Int32 CityIbgeCode { get; set; }
        public String StateUF { get; set; }
        public String ZipCode { get; set; }
        public String Phone { get; set; }
        public String MobilePhone { get; set; }
        public Int32 SegmentID { get; set; }
        public InstallSources SourceID { get; set; }
        public Int32 InstallID { get; set; }
        public String UrlInstall { get; set; }
        public Boolean Confirmed { get; set; }
        /// <summary>
        /// An array that is null until assigned; null and an empty array are distinct cases for
        /// callers.
        /// </summary>
        public String[] CnaeList { get; set; }
        public DateTime? LeadDate { get; set; }
        /// <summary>
        /// Separate from Login and Password; nothing here derives one pair from the other, so each
        /// pair is set on its own.
        /// </summary>
        public String LoginEncrypted { get; set; }
        public String PasswordEncrypted { get; set; }
        public Boolean IsMobile { get; set; }
        public String Token { get; set; }
        public String AuthToken { get; set; }
        public Int32 AuthTokenExpireIn { get; set; }
    }
}
