/*
 * Describes one install: lead and install IDs, names, current and original domain, credentials and
 * social IDs, and segment and source each as both ID and name. It also has flat address fields
 * plus a nested InstallAddress, confirmation, token, install and deleted dates, database ID and
 * phones.
 */
using System;

namespace RalsaZo.Models.Register
{
    public class Install
    {
        public Int32 RegisterLeadID { get; set; }
        public Int32 InstallID { get; set; }
        public String Name { get; set; }
        public String Email { get; set; }
        public String Domain { get; set; }
        /// <summary>
        /// Kept beside Domain so both values can be held at once; nothing here ties one to the
        /// other.
        /// </summary>
        public String OriginalDomain { get; set; }
        public String Login { get; set; }
        public String Password { get; set; }
        public String FacebookID { get; set; }
        public String GooglePlusID { get; set; }
        public String OfficialName { get; set; }
        public String AlternativeName { get; set; }
        public Int32 SegmentID { get; set; }
        public String SegmentName { get; set; }
        public Int32 SourceID { get; set; }
        public String SourceName { get; set; }
        public String StreetName { get; set; }
        public String StreetNumber { get; set; }
        public String AddressComplement { get; set; }
        public String Quarter { get; set; }
        public String City { get; set; }
        public String StateUF { get; set; }
        public String ZipCode { get; set; }
        public String Country { get; set; }
        public bool Confirmed { get; set; }
        public string Token { get; set; }
        /// <summary>
        /// Nullable, so null when no deletion date is set.
        /// </summary>
        public DateTime? DeletedDate { get; set; }
        public DateTime? InstallDate { get; set; }
        public String Cnpj { get; set; }
        public String Phone { get; set; }
        public String MobilePhone { get; set; }
        public Int32 DatabaseID { get; set; }
        public String ExternalCode { get; set; }
        public Boolean IsMobile { get; set; }
        /// <summary>
        /// Nested address object that is null until assigned; its fields overlap the flat
        /// StreetName to Country properties, and nothing here keeps the two in step.
        /// </summary>
        public InstallAddress Address { get; set; }
    }
}
