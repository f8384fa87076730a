namespace RalsaZo.Models.Sync
{
    /// <summary>
    /// Implicit numbering from Abertura 1: Sangria 2, Reforco 3, Fechamento 4, Venda 5, Comum 6,
    /// Devolucao 7, TrocaOperador 8, SubstituicaoNotaFiscal 9. Adding a member in the middle shifts
    /// every code after it.
    /// </summary>
    public enum OperationTypesEnum
    {
        /// <summary>
        /// Abertura de caixa.
        /// </summary>
        Abertura = 1,

        /// <summary>
        /// Sangria de caixa.
        /// </summary>
        Sangria,

        /// <summary>
        /// Reforço de caixa.
        /// </summary>
        Reforco,

        /// <summary>
        /// Fechamento de caixa.
        /// </summary>
        Fechamento,

        /// <summary>
        /// Venda ou operação de saída.
        /// </summary>
        Venda,

        /// <summary>
        /// Operações usadas em casos em que uma venda ou operação de saída virou um estoque ou entrada.
        /// </summary>
        Comum,

        /// <summary>
        /// Operação usada em casos de devolução de venda.
        /// </summary>
        Devolucao,

        /// <summary>
        /// Operação usada quando existe troca de operação.
        /// </summary>
        TrocaOperador,

        /// <summary>
        /// Substituição de nota fiscal
        /// </summary>
        SubstituicaoNotaFiscal,
        CloseCashRegister,
        CouponInvoice,
        Delivery,
        FinalConsumerCustomerInvoice,
    }

    /// <summary>
    /// Implicit numbering: PDV 1, VendasBalcao 2, LIO 3, GestaoMEI 4; only append new members.
    /// </summary>
    public enum PlataformEnum
    {
        /// <summary>
        /// Valor default definido para a plataforma PDV.
        /// </summary>
        PDV = 1,

        /// <summary>
        /// Valor default definido para a plataforma Vendas do Balcão.
        /// </summary>
        VendasBalcao,

        /// <summary>
        /// Valor default definido para a plataforma LIO.
        /// </summary>
        LIO,

        /// <summary>
        /// Valor default definido para a plataforma Gestão MEI.
        /// </summary>
        GestaoMEI,
        TisolutionPDV,
    }

    /// <summary>
    /// Valores default definidos para a pessoa física ou jurídica.
    /// </summary>
    public enum PersonType
    {
        /// <summary>
        /// Valor default definido para a Pessoa Jurídica.
        /// </summary>
        Juridica = 0,

        /// <summary>
        /// Valor default definido para a Pessoa Física.
        /// </summary>
        Fisica = 1,
    }

    /// <summary>
    /// Status das operações do caixa.
    /// </summary>
    public enum OperationStatus
    {
        /// <summary>
        /// Valor default definido para ciar uma operação no caixa.
        /// </summary>
        Novo = 0,

        /// <summary>
        /// Valor default definido para encerrar uma operação no caixa.
        /// </summary>
        Encerrado = 1,

        /// <summary>
        /// Status default para financeiro atenção pois não existe em "FinanceiroStatus".
        /// </summary>
        Cancelado = 2,
        Active = 3,
    }

    /// <summary>
    /// Tipos de Conteúdos para sincronização.
    /// </summary>
    public enum SyncContentTypesEnum
    {
        /// <summary>
        /// Conteúdo vazio.
        /// </summary>
        Empty = 0,

        /// <summary>
        /// Conteúdo incremental.
        /// </summary>
        Incremental = 1,

        /// <summary>
        /// Conteúdo total.
        /// </summary>
        Full = 2
    }

    /// <summary>
    /// Categorias de itens.
    /// </summary>
    public enum ItemCategoriesEnum
    {
        /// <summary>
        /// Categoria comida.
        /// </summary>
        Comida = 1,

        /// <summary>
        /// Categoria bebida.
        /// </summary>
        Bebida = 2
    }
}
