namespace RalsaZo.Models.Partners.FitBank
{
    /// <summary>
    /// Classe de retorno dos objetos de pix para devoluções da fitbank
    /// </summary>
    public class PixOutRefund
    {
        /// <summary>
        /// Número do Documento
        /// </summary>
        public int DocumentNumber { get; set; }

        /// <summary>
        /// Id Final do Estorno
        /// </summary>
        public string EndToEndId { get; set; }

        /// <summary>
        /// Código do Estorno
        /// </summary>
        public string RefundCode { get; set; }

        /// <summary>
        /// Identificador PIX de Saída
        /// </summary>
        public string PixOutIdentifier { get; set; }

        /// <summary>
        /// Valor do Estorno
        /// </summary>
        public string RefundValue { get; set; }

        /// <summary>
        /// Data do Estorno
        /// </summary>
        public string RefundDate { get; set; }

        /// <summary>
        /// Mensagem do Cliente
        /// </summary>
        public string CustomerMessage { get; set; }

        /// <summary>
        /// Nome do Sacador
        /// </summary>
        public string DrawerName { get; set; }

        /// <summary>
        /// Número do CPF/CNPJ do Sacador
        /// </summary>
        public string DrawerTaxNumber { get; set; }

        /// <summary>
        /// Número ISPB do Sacador
        /// </summary>
        public string DrawerISPB { get; set; }

        /// <summary>
        /// Código do Banco do Sacador
        /// </summary>
        public string DrawerBankCode { get; set; }

        /// <summary>
        /// Agência do Sacador
        /// </summary>
        public string DrawerBankBranch { get; set; }

        /// <summary>
        /// Número da Conta do Sacador
        /// </summary>
        public string DrawerBankAccount { get; set; }

        /// <summary>
        /// Dígito da Conta do Sacador
        /// </summary>
        public string DrawerBankAccountDigit { get; set; }

        /// <summary>
        /// Recebedor
        /// </summary>
        public string DraweeName { get; set; }

        /// <summary>
        /// Número do CPF/CNPJ do Recebedor
        /// </summary>
        public string DraweeTaxNumber { get; set; }

        /// <summary>
        /// Número ISPB do Recebedor
        /// </summary>
        public string DraweeISPB { get; set; }

        /// <summary>
        /// Código do Banco do Recebedor
        /// </summary>
        public string DraweeBankCode { get; set; }

        /// <summary>
        /// Agência do Recebedor
        /// </summary>
        public string DraweeBankBranch { get; set; }

        /// <summary>
        /// Número da Conta do Recebedor
        /// </summary>
        public string DraweeBankAccount { get; set; }

        /// <summary>
        /// Dígito da Conta do Recebedor
        /// </summary>
        public string DraweeBankAccountDigit { get; set; }

        /// <summary>
        /// Id Final da Transação de Iniciação
        /// </summary>
        public string InitiationEndToEndId { get; set; }

        /// <summary>
        /// Número do Documento de Iniciação
        /// </summary>
        public string InitiationDocument { get; set; }
    }
}
