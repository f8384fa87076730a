/*
 * Export file types: 1 to 7 are explicit, and the next eight count on implicitly from XmlImport at
 * 8 to XMLSATFULL at 15.
 */
namespace RalsaZo.Models.Fiscal
{
    public enum InvoiceExportFileTypesEnum
    {
        Xml = 1,
        XmlCancel = 2,
        Txt = 3,
        CfeFull = 4,
        CfeBackup = 5,
        Cfe = 6,
        CfeCancel = 7,
        XmlImport,
        BackupCeAD,
        Cancel,
        Issue,
        SATCFCancel,
        SATCF_ExFiscal,
        XMLImports,
        XMLSATFULL,
    }
}
