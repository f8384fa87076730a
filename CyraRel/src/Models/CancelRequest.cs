namespace CyraRel.Models
{
    public class CancelRequest : BaseRequest
    {
        /// <summary>
        /// RequestInvoice do emissor em JSON: a nota (chave, protocolo, CancelReason) a cancelar
        /// </summary>
        public string ZenvoVoCancelRequest { get; set; }
    }
}
