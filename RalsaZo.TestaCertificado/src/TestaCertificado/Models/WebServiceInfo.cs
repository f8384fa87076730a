/*
 * Holds a fixed table of authorization service endpoints for electronic invoices. Each entry pairs
 * an invoice model, a two-letter state code and a layout version with the URL a batch is sent to.
 * The static List method builds the whole table as fresh WebServiceInfo objects on every call and
 * leaves all filtering to the caller. The table has 104 entries: 27 states for NFe and 25 for
 * NFCe, each in versions 3.10 and 4.00. No combination of model, state and version occurs twice,
 * so a lookup on all three fields finds at most one entry.
 */
using RalsaZo.Models.Fiscal;
using System.Collections.Generic;

namespace RalsaZo.TestaCertificado.Models
{
    /// <summary>
    /// Pairs one invoice model, state and version with its send URL; it has no behavior beyond the
    /// constructor, and all four properties have public setters, so any field can be changed after
    /// construction.
    /// </summary>
    public class WebServiceInfo
    {
        /// <summary>
        /// Model part of the lookup key; the table only uses NFe and NFCe, so any other member of
        /// InvoiceModelEnum matches no entry.
        /// </summary>
        public InvoiceModelEnum InvoiceModel { get; set; }
        /// <summary>
        /// Layout version kept as text, either "3.10" or "4.00" in the table; because it is a
        /// string, a text match against "4" or "4.0" would not find the "4.00" entries.
        /// </summary>
        public string Version { get; set; }
        /// <summary>
        /// Two-letter uppercase state code. NFe covers 27 codes; NFCe covers the same codes except
        /// CE and MG, so an NFCe lookup for either of those two finds nothing.
        /// </summary>
        public string State { get; set; }
        /// <summary>
        /// Absolute HTTPS address of the authorization service. The same address is shared by many
        /// states: for example, 14 NFe 3.10 entries from AC to TO point at one host, and MA and PA
        /// share another, so a URL cannot be mapped back to a single state.
        /// </summary>
        public string SendUrl { get; set; }

        /// <summary>
        /// Parameters come in the order model, state, version, URL, which differs from the property
        /// declaration order. Swapping the two string arguments still compiles and stores the
        /// version as the state. No argument is checked, so null or empty strings are stored as
        /// given.
        /// </summary>
        public WebServiceInfo(InvoiceModelEnum invoiceModel, string state, string version, string sendUrl)
        {
            InvoiceModel = invoiceModel;
            State = state;
            Version = version;
            SendUrl = sendUrl;
        }

        /// <summary>
        /// Returns a new list with new entries on each call, so a caller may sort, filter or remove
        /// items, or change an entry's properties, without affecting later calls; the cost is
        /// rebuilding all 104 objects every time. Entries are grouped as NFe 3.10, NFe 4.00, NFCe
        /// 3.10, NFCe 4.00, and within each group the states with their own host come before those
        /// that share one.
        /// </summary>
        public static List<WebServiceInfo> List()
        {
            // Worked lookup: model NFe, state GO, version 4.00 matches only the GO entry in the
            // NFe 4.00 group and yields its NFeAutorizacao4 URL; the same key with version 3.10
            // matches the GO entry in the NFe 3.10 group, whose path differs. Since keys are
            // unique, entry order does not change a full-key lookup, but a search on model and
            // state alone reaches the 3.10 entry first. For NFCe, GO reuses the NFe GO URLs in
            // both versions, while SP has separate NFCe URLs.
            return new List<WebServiceInfo>()
            {
                new WebServiceInfo(InvoiceModelEnum.NFe, "SP", "3.10", "https://nfe.fazenda.sp.gov.br/ws/nfeautorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "GO", "3.10", "https://nfe.sefaz.go.gov.br/nfe/services/v2/NfeAutorizacao"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "AM", "3.10", "https://nfe.sefaz.am.gov.br/services2/services/NfeAutorizacao"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "BA", "3.10", "https://nfe.sefaz.ba.gov.br/webservices/NfeAutorizacao/NfeAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "CE", "3.10", "https://nfe.sefaz.ce.gov.br/nfe2/services/NfeAutorizacao"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "MG", "3.10", "https://nfe.fazenda.mg.gov.br/nfe2/services/NfeAutorizacao"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "MS", "3.10", "https://nfe.fazenda.ms.gov.br/producao/services2/NfeAutorizacao"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "MT", "3.10", "https://nfe.sefaz.mt.gov.br/nfews/v2/services/NfeAutorizacao"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "PE", "3.10", "https://nfe.sefaz.pe.gov.br/nfe-service/services/NfeAutorizacao"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "PR", "3.10", "https://nfe.fazenda.pr.gov.br/nfe/NFeAutorizacao3"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "RS", "3.10", "https://nfe.sefazrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "AC", "3.10", "https://nfe.svrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "AL", "3.10", "https://nfe.svrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "AP", "3.10", "https://nfe.svrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "DF", "3.10", "https://nfe.svrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "ES", "3.10", "https://nfe.svrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "PB", "3.10", "https://nfe.svrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "PI", "3.10", "https://nfe.svrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "RJ", "3.10", "https://nfe.svrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "RN", "3.10", "https://nfe.svrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "RO", "3.10", "https://nfe.svrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "RR", "3.10", "https://nfe.svrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "SC", "3.10", "https://nfe.svrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "SE", "3.10", "https://nfe.svrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "TO", "3.10", "https://nfe.svrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "MA", "3.10", "https://www.sefazvirtual.fazenda.gov.br/NfeAutorizacao/NfeAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "PA", "3.10", "https://www.sefazvirtual.fazenda.gov.br/NfeAutorizacao/NfeAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "SP", "4.00", "https://nfe.fazenda.sp.gov.br/ws/nfeautorizacao4.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "GO", "4.00", "https://nfe.sefaz.go.gov.br/nfe/services/NFeAutorizacao4"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "AM", "4.00", "https://nfe.sefaz.am.gov.br/services2/services/NfeAutorizacao4"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "BA", "4.00", "https://nfe.sefaz.ba.gov.br/webservices/NFeAutorizacao4/NFeAutorizacao4.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "CE", "4.00", "https://nfe.sefaz.ce.gov.br/nfe4/services/NFeAutorizacao4"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "MG", "4.00", "https://nfe.fazenda.mg.gov.br/nfe2/services/NFeAutorizacao4"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "MS", "4.00", "https://nfe.sefaz.ms.gov.br/ws/NFeAutorizacao4"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "MT", "4.00", "https://nfe.sefaz.mt.gov.br/nfews/v2/services/NfeAutorizacao4"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "PE", "4.00", "https://nfe.sefaz.pe.gov.br/nfe-service/services/NFeAutorizacao4"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "PR", "4.00", "https://nfe.sefa.pr.gov.br/nfe/NFeAutorizacao4"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "RS", "4.00", "https://nfe.sefazrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao4.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "AC", "4.00", "https://nfe.svrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao4.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "AL", "4.00", "https://nfe.svrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao4.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "AP", "4.00", "https://nfe.svrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao4.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "DF", "4.00", "https://nfe.svrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao4.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "ES", "4.00", "https://nfe.svrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao4.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "PB", "4.00", "https://nfe.svrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao4.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "PI", "4.00", "https://nfe.svrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao4.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "RJ", "4.00", "https://nfe.svrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao4.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "RN", "4.00", "https://nfe.svrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao4.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "RO", "4.00", "https://nfe.svrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao4.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "RR", "4.00", "https://nfe.svrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao4.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "SC", "4.00", "https://nfe.svrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao4.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "SE", "4.00", "https://nfe.svrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao4.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "TO", "4.00", "https://nfe.svrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao4.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "MA", "4.00", "https://www.sefazvirtual.fazenda.gov.br/NFeAutorizacao4/NFeAutorizacao4.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFe, "PA", "4.00", "https://www.sefazvirtual.fazenda.gov.br/NFeAutorizacao4/NFeAutorizacao4.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFCe, "AM", "3.10", "https://nfe.sefaz.am.gov.br/services2/services/NfeAutorizacao"),
                new WebServiceInfo(InvoiceModelEnum.NFCe, "GO", "3.10", "https://nfe.sefaz.go.gov.br/nfe/services/v2/NfeAutorizacao"),
                new WebServiceInfo(InvoiceModelEnum.NFCe, "MT", "3.10", "https://nfce.sefaz.mt.gov.br/nfcews/services/NfeAutorizacao"),
                new WebServiceInfo(InvoiceModelEnum.NFCe, "MS", "3.10", "https://nfce.fazenda.ms.gov.br/producao/services2/NfeAutorizacao"),
                new WebServiceInfo(InvoiceModelEnum.NFCe, "PR", "3.10", "https://nfce.fazenda.pr.gov.br/nfce/NFeAutorizacao3"),
                new WebServiceInfo(InvoiceModelEnum.NFCe, "RS", "3.10", "https://nfce.sefazrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFCe, "SP", "3.10", "https://nfce.fazenda.sp.gov.br/ws/NFeAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFCe, "AC", "3.10", "https://nfce.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFCe, "AL", "3.10", "https://nfce.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFCe, "AP", "3.10", "https://nfce.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFCe, "BA", "3.10", "https://nfce.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFCe, "DF", "3.10", "https://nfce.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFCe, "ES", "3.10", "https://nfce.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFCe, "MA", "3.10", "https://nfce.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFCe, "PA", "3.10", "https://nfce.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFCe, "PB", "3.10", "https://nfce.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFCe, "PE", "3.10", "https://nfce.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFCe, "PI", "3.10", "https://nfce.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFCe, "RJ", "3.10", "https://nfce.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFCe, "RN", "3.10", "https://nfce.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFCe, "RO", "3.10", "https://nfce.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFCe, "RR", "3.10", "https://nfce.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFCe, "SC", "3.10", "https://nfce.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFCe, "SE", "3.10", "https://nfce.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFCe, "TO", "3.10", "https://nfce.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFCe, "AM", "4.00", "https://nfce.sefaz.am.gov.br/nfce-services/services/NfeAutorizacao4"),
                new WebServiceInfo(InvoiceModelEnum.NFCe, "GO", "4.00", "https://nfe.sefaz.go.gov.br/nfe/services/NFeAutorizacao4"),
                new WebServiceInfo(InvoiceModelEnum.NFCe, "MT", "4.00", "https://nfce.sefaz.mt.gov.br/nfcews/services/NfeAutorizacao4"),
                new WebServiceInfo(InvoiceModelEnum.NFCe, "MS", "4.00", "https://nfce.sefaz.ms.gov.br/ws/NFeAutorizacao4"),
                new WebServiceInfo(InvoiceModelEnum.NFCe, "PR", "4.00", "https://nfce.sefa.pr.gov.br/nfce/NFeAutorizacao4"),
                new WebServiceInfo(InvoiceModelEnum.NFCe, "RS", "4.00", "https://nfce.sefazrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao4.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFCe, "SP", "4.00", "https://nfce.fazenda.sp.gov.br/ws/NFeAutorizacao4.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFCe, "AC", "4.00", "https://nfce.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFCe, "AL", "4.00", "https://nfce.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFCe, "AP", "4.00", "https://nfce.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFCe, "BA", "4.00", "https://nfce.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFCe, "DF", "4.00", "https://nfce.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFCe, "ES", "4.00", "https://nfce.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFCe, "MA", "4.00", "https://nfce.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFCe, "PA", "4.00", "https://nfce.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFCe, "PB", "4.00", "https://nfce.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFCe, "PE", "4.00", "https://nfce.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFCe, "PI", "4.00", "https://nfce.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFCe, "RJ", "4.00", "https://nfce.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFCe, "RN", "4.00", "https://nfce.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFCe, "RO", "4.00", "https://nfce.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFCe, "RR", "4.00", "https://nfce.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFCe, "SC", "4.00", "https://nfce.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFCe, "SE", "4.00", "https://nfce.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao.asmx"),
                new WebServiceInfo(InvoiceModelEnum.NFCe, "TO", "4.00", "https://nfce.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao.asmx"),
            };
        }
    }
}
