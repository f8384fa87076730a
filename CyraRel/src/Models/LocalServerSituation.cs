namespace CyraRel.Models
{
    /// <summary>
    /// Situação do servidor local (status e mensagem do último início/verificação)
    /// </summary>
    public class LocalServerSituation
    {
        public LocalServerStatus Status { get; set; }

        public string Message { get; set; }

        public LocalServerSituation(LocalServerStatus status, string message)
        {
            this.Status = status;
            this.Message = message;
        }
    }
}
