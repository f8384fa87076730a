/*
 * Last certificate type used by an installation; CertificateValidateDate is nullable, so a record
 * can exist without a date.
 */
using System;

namespace RalsaZo.Models.Partners.Brabedor
{
    [Common.IgnoreAngularGenerator]
    public class LastCertificateInfo
    {
        public int InstallID { get; set; }
        public string LastCertificateTypeUsed { get; set; }
        public Nullable<DateTime> CertificateValidateDate { get; set; }
    }
}
