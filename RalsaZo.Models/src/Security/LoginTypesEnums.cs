/*
 * Login methods numbered 1 to 6, and permission identifiers fixed at 10279 through 10288.
 */
namespace RalsaZo.Models.Security
{
    public enum LoginTypesEnum
    {
        LoginAndPassword = 1,
        Facebook = 2,
        AuthToken = 3,
        Google = 4,
        SignInToken = 5,
        Brabedor = 6,
    }

    /// <summary>
    /// Each permission value is explicit and contiguous, so a new one would take 10289 to stay
    /// unique.
    /// </summary>
    public enum EnumPermissions
    {
        Cost = 10279,
        CatalogServicesCost = 10280,
        EnablesVariablesEditExportExcelOrder = 10281,
        ExportarProduto = 10282,
        F_EXPORTAR_ESTOQUE_MOSTRAR_VALORES = 10283,
        FinancePagesReportProductsPricesQSPReport = 10284,
        Item_Marketplace = 10285,
        RelatorioLocalizacaoEstoque = 10286,
        ReportSaleByTotalView = 10287,
        StockProductsTabCostViewHTTP = 10288,
    }
}
