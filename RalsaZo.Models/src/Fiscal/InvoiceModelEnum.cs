/*
 * Invoice models: NFe is 1, and implicit counting gives NFCe 2, NFSe 3 and CFe 4. No member takes
 * 5, since CTe is 6. After DFe at 7, the members run from ConsumerInvoice 8 to ServiceNFe 18,
 * without descriptions.
 */
using System.ComponentModel;

namespace RalsaZo.Models.Fiscal
{
    public enum InvoiceModelEnum
    {
        [Description("NFe")]
        NFe = 1,
        [Description("NFCe")]
        NFCe,
        [Description("NFSe")]
        NFSe,
        [Description("CFe")]
        CFe,

        [Description("CTe")] CTe = 6,

        [Description("DFe")] DFe = 7,
        ConsumerInvoice,
        Invalido,
        ManifestoDestinatario,
        Model1,
        Model2,
        Model4,
        ModelNfSeEmail,
        NFAe,
        NFSe_Api_POA,
        NFeProLabore,
        ServiceNFe,
    }
}
