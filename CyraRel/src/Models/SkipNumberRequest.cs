namespace CyraRel.Models
{
    public class SkipNumberRequest : BaseRequest
    {
        /// <summary>
        /// RequestInvoice do emissor em JSON, com a faixa a inutilizar (skipNumber)
        /// </summary>
        public string ZenvoVoSkipNumberRequest { get; set; }
    }
}
