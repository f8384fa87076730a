/*
 * Bundles what invoice issuing needs about the issuer: the target environment, certificate name
 * and password, logo, company configuration and address, and CompanyCrt. It also holds the NFS-e
 * user, password, primary authentication key, federal environment flag and special tax regime.
 */
using RalsaZo.InvoiceIssuer.Models.Enumeration.Configuration;
using RalsaZo.InvoiceIssuer.Utility.Tools;
using System;

namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    public class IssuerData
    {
        public EnumEnvironment environment { get; set; }
        public string nameCert { get; set; }
        public string passwordCert { get; set; }
        public String Logo { get; set; }        
        public CompanyConfiguration Company { get; set; }
        public CompanyAddress Address { get; set; }
        public int CompanyCrt { get; set; }
        public string nfseUser{ get; set; }
        public string nfsePassword{ get; set; }
        public string NfsePrimaryAuthenticationKey { get; set; }
        public bool NfseFederalEnvironment { get; set; }
        public int? NfseSpecialTaxRegime { get; set; }
    }    
}
