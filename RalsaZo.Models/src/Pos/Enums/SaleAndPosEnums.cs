using RalsaZo.Models.Common;

namespace RalsaZo.Models.Pos.Enums
{
    /// <summary>
    /// Tipos de PDV
    /// </summary>
    /// <remarks>
    /// ID100
    /// </remarks>
    public enum PosTypeEnum
    {
        /// <summary>
        /// No explicit numbers: Default 0, Totem 1, CashRegister 2; only append new members.
        /// </summary>
        Default,

        Totem,

        CashRegister
    }

    /// <summary>
    /// Xls stands for the .xlsx format, as the member comment says, and it is the 0 value, so an
    /// unset field reads as Xls.
    /// </summary>
    public enum ExportFileTypeEnum
    {
        /// <summary>
        /// Extensão .xlsx
        /// </summary>
        Xls = 0,

        /// <summary>
        /// Extensão .csv
        /// </summary>
        Csv = 1
    }

    /// <summary>
    /// Tipos de PBM
    /// </summary>
    /// <remarks>
    /// ID620
    /// </remarks>
    public enum PBMType
    {
        /// <summary>
        /// Desconto interno de produtos farmacêuticos baseado nas tabelas fixas da RalsaZo.
        /// </summary>
        InternalDiscount = 0,

        /// <summary>
        /// Desconto regido pela Epharma.
        ///     - Utiliza autorização por token para visualização dos preços dos produtos na venda.
        ///     - Utiliza SENHA TEMPORÁRIA recebida pelo e-mail ou SENHA MASTER.
        /// </summary>
        Epharma = 1,

        /// <summary>
        /// Desconto regido pela TRN CENTRE.
        ///     - Utiliza autorização por token para visualização dos preços dos produtos na venda.
        /// </summary>
        TRNCentre = 2,

        /// <summary>
        /// Desconto regido pela VidaLink.
        ///     - Utiliza autorização por token para visualização dos preços dos produtos na venda.
        /// </summary>
        VidaLink = 3,

        /// <summary>
        /// Desconto determinado por pré venda independente dos produtos.
        /// </summary>
        PreSale = 100
    }
}
