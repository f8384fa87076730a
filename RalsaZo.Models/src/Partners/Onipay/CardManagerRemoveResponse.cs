namespace RalsaZo.Models.Partners.Onipay
{
    /// <summary>
    /// Response for removing a a credit card
    /// </summary>
    public class CardManagerRemoveResponse
    {
        /// <summary>
        /// <para>0: Success</para>
        /// <para>26: UUID da credencial ausente ou inválido</para>
        /// <para>54: Erro inesperado</para>
        /// <para>132: UUID do titular ausente ou inválido</para>
        /// <para>138: UUID do titular não encontrado</para>
        /// </summary>
        public string responseCode { get; set; }
        /// <summary>
        /// Response message
        /// </summary>
        public string responseMessage { get; set; }
    }
}
