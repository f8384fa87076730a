namespace RalsaZo.Models.Partners.FitBank
{
    /// <summary>
    /// Classe de retorno de pix de entrada da fitbank
    /// </summary>
    public class PixIn : BasePix
    {
        
        /// <summary>
        /// Mensagem do Cliente
        /// </summary>
        public string CustomerMessage { get; set; }

        /// <summary>
        /// Informações do QR Code
        /// </summary>
        public PixInQRCodeInfos QRCodeInfos { get; set; }

        /// <summary>
        /// Chave PIX do Recebedor
        /// </summary>
        public string ReceiverPixKey { get; set; }

        /// <summary>
        /// Url do Comprovante
        /// </summary>
        public string ReceiptUrl { get; set; }


        
    }

    /// <summary>
    /// Classe de retorno das informações de qr code do Pix de Entrada da fitbank
    /// </summary>
    public class PixInQRCodeInfos
    {
        /// <summary>
        /// Número do Documento
        /// </summary>
        public string DocumentNumber { get; set; }

        /// <summary>
        /// Tipo do QR Code
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Número do Reconciliador
        /// </summary>
        public string ConciliationId { get; set; }

        /// <summary>
        /// Número do Iniciador
        /// </summary>
        public string InitiatorIdentifier { get; set; }

        /// <summary>
        /// Pagador
        /// </summary>
        public Payer Payer { get; set; }


    }

    /// <summary>
    /// Classe de Pagador utilizada para o retorno do Pix de entrada da fitbank
    /// </summary>
    public class Payer
    {
        /// <summary>
        /// Nome do Pagador
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Número do CPF/CNPJ do Pagador
        /// </summary>
        public string TaxNumber { get; set; }
        
    }

    /// <summary>
    /// Classe que guarda dados adicionais do Pix de entrada na fitbank
    /// </summary>
    public class PixAdditionalData
    {
        /// <summary>
        /// Nome do Dado
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Valor do Dado
        /// </summary>
        public string Value { get; set; }
        
    }
}
