namespace RalsaZo.Models.Sale
{
    /// <summary>
    /// The same member names and numbers as Pos.PBMTypes and Pos.Enums.PBMType; casting between
    /// them depends on the numbers staying equal.
    /// </summary>
    public enum PBMTypes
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
