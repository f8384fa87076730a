namespace CyraRel.Models
{
    /// <summary>
    /// Dados do relatório de erro informados pelo usuário
    /// </summary>
    public class ErrorReportInfo
    {
        public string ContactEmail { get; set; }
        public string ContactDomain { get; set; }
        public string SystemMessage { get; set; }
        public string UserMessage { get; set; }
    }
}
