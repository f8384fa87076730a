namespace CyraRel.Models
{
    /// <summary>
    /// Resposta das chamadas de periféricos (balança): sucesso, mensagem e o retorno do periférico
    /// </summary>
    public class BasePeripheralResponse<T>
    {
        public bool success { get; set; }

        public string message { get; set; }

        public T data { get; set; }

        public BasePeripheralResponse()
        {
        }

        public BasePeripheralResponse(bool success, string message, T data)
        {
            this.success = success;
            this.message = message;
            this.data = data;
        }
    }
}
