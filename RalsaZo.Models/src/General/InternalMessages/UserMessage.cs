using System.Collections.Generic;

namespace RalsaZo.Models.General.InternalMessages
{
    public class UserMessage
    {
        /// <summary>
        /// Código para identificar a mensagem do usuário
        /// </summary>
        public string InstallID_UserID { get; set; }

        /// <summary>
        /// Código de identificação do usuário
        /// </summary>
        public string GUID { get; set; }

        /// <summary>
        /// Código de identificação da empresa
        /// </summary>
        public string GlobalGUID { get; set; }
        
        /// <summary>
        /// Código de identificação da instalação
        /// </summary>
        public string InstallGUID { get; set; }

        /// <summary>
        /// IDs das últimas mensagens do usuário
        /// </summary>
        public List<string> LastMessages { get; set; }

        /// <summary>
        /// Mensagens do usuário
        /// </summary>
        public List<InternalMessage> Messages { get; set; }
        
        /// <summary>
        /// Construtor que instancia os objetos 
        /// </summary>
        public UserMessage()
        {
            // Only Messages is created here. LastMessages stays null until someone assigns it.
            Messages = new List<InternalMessage>();
        }

    }

    /// <summary>
    /// The lowercase property names become the JSON keys under default Newtonsoft settings.
    /// </summary>
    public class FunctionResponse
    {
        public bool success { get; set; }
        public string message { get; set; }
        public string errorMessage { get; set; }

        /// <summary>
        /// Leaves success false and both strings null.
        /// </summary>
        public FunctionResponse()
        {

        }

        /// <summary>
        /// errorMessage is not set by this constructor and stays null.
        /// </summary>
        public FunctionResponse(bool success, string message)
        {
            this.success = success;
            this.message = message;
        }
    }

}
