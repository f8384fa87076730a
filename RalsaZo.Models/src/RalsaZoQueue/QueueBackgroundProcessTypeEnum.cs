namespace RalsaZo.Models.RalsaZoQueue
{
    /// <summary>
    /// FiscalDocumentXMLExport is 0, the default for this type, so an unset field reads as that
    /// export job; always set the type explicitly. Values jump from 7 to 19, so do not treat them
    /// as contiguous.
    /// </summary>
    public enum QueueBackgroundProcessTypeEnum
    {
        /// <summary>
        /// Exportação de NFs / XMLs
        /// Customizado por cliente.
        /// Gera um ZIP e disponibiliza download após a geração.
        /// </summary>
        FiscalDocumentXMLExport = 0,

        /// <summary>
        /// Integração com transportadoras
        /// </summary>
        IntegracaoTransportadora = 1,

        /// <summary>
        /// Importação de itens de catálogo
        /// </summary>
        CatalogItemImport = 2,

        /// <summary>
        /// Exportação de movimentos de caixa
        /// </summary>
        CashMovementExport = 3,

        /// <summary>
        /// Integração E-Commerce
        /// </summary>
        IntegracaoECommerce = 4,

        /// <summary>
        /// Emissão de NFs do sistema nacional - MG
        /// </summary>
        InvoiceIssuer = 5,

        /// <summary>
        /// Picking Order
        /// </summary>
        PickingOrder = 6,

        /// <summary>
        /// Importação de várias notas fiscais.
        /// </summary>
        ImportSeveralInvoice = 7,

        /// <summary>
        /// Importação da tabela de calculo de imposto.
        /// </summary>
        ImportTaxCalc = 19,

        /// <summary>
        /// Importação da tabela de Emissor Brabedor.
        /// </summary>
        ImportEmissorBrabedor = 20,
        BrabedorInvoice = 21,
        InvoicePurchaseImport = 22,
        LowestPriority = 23,
        PickingOrderInvoiceIssuer = 24,
        SaleOrderSalesOrderInvoiceB2CQueueProcess = 25,
    }
}
