namespace RalsaZo.Models.Queue
{
/// <summary>
/// None = 0 is also default(QueueOperationTypes), so an operation type that was never set reads as
/// None. Values are explicit, so an integer keeps its meaning only while each member's number stays
/// unchanged.
/// </summary>
public enum QueueOperationTypes
{
    /// <summary>
    /// Operação inicial ou sem operação
    /// </summary>
    None = 0,

    /// <summary>
    /// Operação de sincronizar PafEcf
    /// </summary>
    SincronizacaoPafEcf = 1,

    /// <summary>
    /// Operação de sincronizar companie nos equipamentos de pdv.
    /// </summary>
    SincronizacaoPdv = 2,

    /// <summary>
    /// Exporta xml's para pasta ftp por parametro
    /// </summary>
    ExportXml = 3,


    /// <summary>
    /// Integração com o serviço da Transportadora
    /// </summary>
    IntegracaoTransportadora = 4,

    /// <summary>
    /// Nova Funcionalidade de emissão de cupom - Incorporado no Job AtualizadorClienteUpStoreJob 
    /// </summary>
    InvoiceIssuer = 5,

    /// <summary>
    /// Integração com ECommerce
    /// </summary>
    IntegracaoECommerce = 6,

    /// <summary>
    /// Operação de importar produtos no catalogo 
    /// </summary>
    CatalogItemImport = 7,

    /// <summary>
    /// Exportação do movimento de caixa (Sangria e Suprimento)
    /// </summary>
    CashMovementExport = 8,

    /// <summary>
    /// Operação de envio de informações para integração do Banco LetsBank.
    /// </summary>
    IntegracaoLetsBank = 9,

    /// <summary>
    /// Envio de informações do pós venda para informanta
    /// </summary>
    BraritoInformataPostSale = 10,

    /// <summary>
    /// Envio do Status da loja para Tibco
    /// </summary>
    BraritoTibcoPostStoreStatus = 11,

    /// <summary>
    /// Envio da Nota Fiscal para a Tibco
    /// </summary>
    BraritoTibcoSendInvoice = 12,

    /// <summary>
    /// Geração da PickingOrder
    /// </summary>
    PickingOrder = 13,

    /// <summary>
    /// Importação de várias notas
    /// </summary>
    ImportSeveralInvoice = 14,

    /// <summary>
    /// No member uses 15, 17 or 18, so numbering jumps from 14 to 16 and then to 19. Take a new
    /// value from an unused number rather than shifting existing ones.
    /// </summary>
    BackgroundQueueOperation = 16,

    /// <summary>
    /// Importação dos produtos do TaxCalc
    /// </summary>
    TaxCalcImport = 19,

    /// <summary>
    /// Importação do Emissor do Brabedor
    /// </summary>
    ImportacaoEmissorBrabedor = 20,

    /// <summary>
    /// Sincronização (fila Azure:Queue:SqsQueueUrlSync)
    /// </summary>
    OperationSync = 21,
    BackgroundProcess = 22,
    BrabedorInvoice = 23,
    PickingOrder_InvoiceIssuer = 24,
    SaleOrder = 25,
    Sync = 26,
}
}
