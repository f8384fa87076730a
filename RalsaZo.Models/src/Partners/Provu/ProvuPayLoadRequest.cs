using RalsaZo.Models.Common;
using RalsaZo.Models.UpStore;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Provu
{
    [IgnoreAngularGenerator]
    public class ProvuPayLoadRequest
    {
        /// <summary>
        /// Identificador do cliente, provido pela Provu
        /// </summary>
        public string ClientId { get; set; }

        /// <summary>
        /// Identificador do pedido no cliente. Informando o pedido será possível realizar o relacionamento do pagamento com o pedido
        /// </summary>
        public string MerchantOrderId { get; set; }

        /// <summary>
        /// Número do pedido no banco de dados do cliente
        /// </summary>
        public string OrderNumber { get; set; }

        /// <summary>
        /// Identificador da transação do cliente. Esse identificador será encaminhado também nas notificações.
        /// Identificadores alfanuméricos de até 32 caracteres (podem ser menores).
        /// O campo “transactionId” não pode ser informado em duplicidade
        /// </summary>
        public string TransactionId { get; set; }

        /// <summary>
        /// Identificador da moeda. O valor da transação deve ser informado em centavos
        ///  e a moeda informada no parâmetro currency. No caso do real é “Brl”.
        /// </summary>
        public string Currency { get; set; }
        /// <summary>
        /// Amounts are integers in cents, so 12.34 in reais is sent as 1234.
        /// </summary>
        public int Installments { get; set; }
        public int TotalAmount { get; set; }
        public int TotalDiscountAmount { get; set; }
        public int TotalShippingAmount { get; set; }
        public ProvuSimpleCustomer Customer { get; set; }
        public List<ProvuSimpleItem> Items { get; set; }
        public string CallbackUrl { get; set; }

        /// <summary>
        /// Caso o processo de conciliação seja on-line é necessário informar ao cliente que será redirecionado e posteriormente retornará ao site
        /// </summary>
        public string ReturnUrl { get; set; }
    }

    /// <summary>
    /// Payment reply adding the gateway's status and references to the shared message, code and
    /// success flag.
    /// </summary>
    public class ProvuPayLoadResponse : ProvuBaseResponse
    {
        public string status { get; set; }
        public string nsu { get; set; }
        public string tid { get; set; }
        public string transactionId { get; set; }
        public string authenticationURL { get; set; }
        public string acquirer { get; set; }
    }

    public class ProvuStatusResponse : ProvuBaseResponse
    {

        public string transactionId { get; set; }

        public string status { get; set; }

        public string reconciliationNumber { get; set; }
    }

    public class ProvuCancellationResponse : ProvuBaseResponse
    {
        public string transactionId { get; set; }

        public string status { get; set; }

    }

    public class ProvuConsultInvoiceRequest
    {
        public string OrderNumber { get; set; }
    }

    public class ProvuConsultInvoiceResponse
    {
        public string Url { get; set; }
        public string Code { get; set; }

    }

    /// <summary>
    /// Shared fields for every gateway reply; isSuccess tells a good response from an error one.
    /// </summary>
    public class ProvuBaseResponse
    {
        public string message { get; set; }
        public int code { get; set; }
        public bool isSuccess { get; set; }
    }


    /// <summary>
    /// Same fields as ProvuPayLoadResponse but without the shared base fields.
    /// </summary>
    [IgnoreAngularGenerator]
    public class ProvuPayment
    {
        public string status { get; set; }
        public string nsu { get; set; }
        public string tid { get; set; }
        public string transactionId { get; set; }
        public string authenticationURL { get; set; }
        public string acquirer { get; set; }
    }
}
