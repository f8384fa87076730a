/*
 * Holds a company's CnpjData, flags for whether a CNPJ record was created and whether the
 * certificate expired, and the list of created installs.
 */
using RalsaZo.Models.General;
using RalsaZo.Models.Security;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Brabedor
{
    public class BrabedorCertificateInfo
    {
        public CnpjData cnpjData { get; set; }
        public bool hasCreatedCnpj { get; set; }
        public bool expiredCertificate { get; set; }
        public List<DomainInfoAll> createdInstallList { get; set; }
    }
}
