namespace RalsaZo.Models.RalsaZoQueue
{
    /// <summary>
    /// BackgroundProcessType decides how the raw JSON in BackgroundProcessRequestJson is to be
    /// read.
    /// </summary>
    public class QueueBackgroundProcessRequest
    {
        public QueueBackgroundProcessTypeEnum BackgroundProcessType { get; set; }
        /// <summary>
        /// Chave que vai ser serializada no na mensagagem da fila de processamento em segundo plano
        /// </summary>
        public string BackgroundProcessRequestJson { get; set; }

        
    }
}
