namespace RalsaZo.Models.Partners.Sicredi.Pix
{
    /// <summary>
    /// Identifies the charge to look up. txid selects it and revisao picks the revision.
    /// </summary>
    public class SicrediPixQueryBillingStatusRequest
    {
        /// <summary>
        /// ID do Pix.
        /// </summary>
        public string txid { get; set; }
        /// <summary>
        /// Inteiro que indica o número da revisão da cobrança
        /// </summary>
        public int revisao { get; set; }
    }

    /// <summary>
    /// Same shape as the create response, without QrCodeBase64.
    /// </summary>
    public class SicrediPixQueryBillingStatusResponse : SicrediApiBaseResponse
    {
        public PixCalendar calendario { get; set; }
        public string txid { get; set; }
        public int revisao { get; set; }
        public string location { get; set; }
        public PixDebitor devedor { get; set; }
        public PixLocation loc { get; set; }
        public PixValue Valor { get; set; }
        public string chave { get; set; }
        public string solicitacaoPagador { get; set; }
        public System.Collections.Generic.List<PixInfoAdditional> infoAdicionais { get; set; }

        /*
         * Campos Extras fora da API Original, que retorna o QRCode.
         */
        public string pixCopiaECola { get; set; }
    }
}
