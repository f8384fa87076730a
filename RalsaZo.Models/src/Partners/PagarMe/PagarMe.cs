using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.PagarMe
{
    /// <summary>
    /// Stores a received postback notice together with the outcome of processing it.
    /// </summary>
    public class CreateNotificationTransactionRequest
    {
        public String TransactionNotificationID { get; set; }

        public int TransactionID { get; set; }

        public DateTime Date { get; set; }

        public int GatewayID { get; set; }

        /// <summary>
        /// Stays null until the notice has been processed.
        /// </summary>
        public DateTime? ExecuteDate { get; set; }

        /// <summary>
        /// Null means the notice has not been processed yet; false means processing failed.
        /// </summary>
        public bool? ExecuteSuccess { get; set; }

        public String ExecuteMessage { get; set; }

        public String Id { get; set; }

        public String Event { get; set; }

        public String Old_Status { get; set; }

        public String Desired_Status { get; set; }

        public String Current_Status { get; set; }

        /// <summary>
        /// Holds the raw request body for the notice.
        /// </summary>
        public String TransactionRequest { get; set; }
    }

    public class CreateNotificationTransactionResponse
    {

        /// <summary>
        /// Success
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// Errors
        /// </summary>
        public List<string> Errors { get; set; }

        /// <summary>
        /// TransactionNotificationID
        /// </summary>
        public string TransactionNotificationID { get; set; }

        /// <summary>
        /// Errors is stored as given, so a null list stays null.
        /// </summary>
        public CreateNotificationTransactionResponse(bool success, List<string> errors, string transactionNotificationID)
        {
            this.Success = success;
            this.Errors = errors;
            this.TransactionNotificationID = transactionNotificationID;
        }

    }

    /// <summary>
    /// Postback fields sent by Pagar.me. The nested objects arrive as JSON strings and are not
    /// parsed here.
    /// </summary>
    public class PostbackRequest
    {
        /// <summary>
        /// Id do postback
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Evento a notificar
        /// </summary>
        public string Event { get; set; }

        /// <summary>
        /// Status anterior do objeto
        /// </summary>
        public string Old_Status { get; set; }

        /// <summary>
        /// Status desejado do objeto
        /// </summary>
        public string Desired_Status { get; set; }

        /// <summary>
        /// Status atual do objeto
        /// </summary>
        public string Current_Status { get; set; }

        /// <summary>
        /// Tipo de objeto solicitado (apenas transaction neste momento)
        /// </summary>
        public string Object { get; set; }

        /// <summary>
        /// Objeto Transaction JSON
        /// </summary>
        public string Transaction { get; set; }

        /// <summary>
        /// Número único gerado para essa transação
        /// </summary>
        public string Subscription { get; set; }

        /// <summary>
        /// Objeto Recipient JSON
        /// </summary>
        public string Recipient { get; set; }

        /// <summary>
        /// Objeto Content JSON
        /// </summary>
        public string Content { get; set; }
    }
}
