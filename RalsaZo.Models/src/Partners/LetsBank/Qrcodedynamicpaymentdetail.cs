using System;

namespace RalsaZo.Models.Partners.LetsBank
{
    /// <summary>
    /// Charge details of a dynamic QR code. All amounts are ints, so cents survive only if the bank
    /// sends them as whole numbers.
    /// </summary>
    public class Qrcodedynamicpaymentdetail
    {
        /// <summary>
        /// Data da expiração da cobrança
        /// </summary>
        public DateTime dateExpiration { get; set; }
        /// <summary>
        /// Cpf/Cnpj do devedor original
        ///Campos não obrigatórios para o QRCODE gerado por terceiros
        /// </summary>
        public string debtorDocumentNumber { get; set; }
        /// <summary>
        /// Nome do devedor original
        /// Campos não obrigatórios para o QRCODE gerado por terceiros
        /// </summary>
        public string debtorName { get; set; }
        /// <summary>
        /// Valor de desconto
        /// Campos não obrigatórios para o QRCODE gerado por terceiros
        /// </summary>
        public int discountAmount { get; set; }
        /// <summary>
        /// Data da vencimento da cobrança
        /// </summary>
        public DateTime dueDate { get; set; }
        /// <summary>
        /// Data da expiração das aletrações
        /// </summary>
        public DateTime expirationDate { get; set; }
        /// <summary>
        /// Valor de multa
        /// Campos não obrigatórios para o QRCODE gerado por terceiros
        /// </summary>
        public int fineAmount { get; set; }
        /// <summary>
        /// Valor de juros
        /// Campos não obrigatórios para o QRCODE gerado por terceiros
        /// </summary>
        public int interestAmount { get; set; }
        /// <summary>
        /// Valor original
        /// </summary>
        public int originalValue { get; set; }
        /// <summary>
        /// Valor de abatimento
        ///Campos não obrigatórios para o QRCODE gerado por terceiros
        /// </summary>
        public int rebateValue { get; set; }
    }
}
