/*
 * Shapes for a Pix billing cancel call. The request carries only a status string. The response
 * inherits the status and error fields of SicrediApiBaseResponse and adds the charge's calendar,
 * txid, revision, location, debtor, value, key, payer request and extra info.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Sicredi.Pix
{
    public class SicrediPixCancelBillingRequest
    {
        /// <summary>
        /// Status do Pagamento
        /// </summary>
        public string status { get; set; }
    }
    public class SicrediPixCancelBillingResponse : SicrediApiBaseResponse
    {
        public PixCalendar calendario { get; set; }
        public string txid { get; set; }
        public int revisao { get; set; }
        public PixLocation loc { get; set; }
        public PixDebitor devedor { get; set; }
        public PixValue valor { get; set; }
        public string chave { get; set; }
        public string solicitacaoPagador { get; set; }
        public List<PixInfoAdditional> infoAdicionais { get; set; }
    }
}
