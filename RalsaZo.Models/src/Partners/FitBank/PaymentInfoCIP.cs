namespace RalsaZo.Models.Partners.FitBank
{
    /// <summary>
    /// Classe de retorno dos objetos de consulta de Pagamentos via Código de Integração de Pagamentos
    /// </summary>
    public class PaymentInfoCIP
    {
        /// <summary>
        /// Diretório
        /// </summary>
        public string Drawer { get; set; }

        /// <summary>
        /// Número do CPF/CNPJ do Beneficiário
        /// </summary>
        public string TaxNumberBeneficiary { get; set; }

        /// <summary>
        /// Número do CPF/CNPJ do pagador
        /// </summary>
        public string TaxNumberDrawee { get; set; }

        /// <summary>
        /// Data do Pagamento
        /// </summary>
        public System.DateTime PaymentDate { get; set; }

        /// <summary>
        /// Data de Vencimento do Registro
        /// </summary>
        public System.DateTime DateDueRegistration { get; set; }

        /// <summary>
        /// Nome do Beneficiário
        /// </summary>
        public string BeneficiaryName { get; set; }

        /// <summary>
        /// Nome do Pagador
        /// </summary>
        public string DraweeName { get; set; }

        /// <summary>
        /// Valor de Desconto
        /// </summary>
        public decimal DiscountValue { get; set; }

        /// <summary>
        /// Valor de Juros
        /// </summary>
        public decimal InterestValue { get; set; }

        /// <summary>
        /// Valor Máximo de Pagamento
        /// </summary>
        public string MaxPaymentValue { get; set; }

        /// <summary>
        /// Valor Mínimo de Pagamento
        /// </summary>
        public string MinPaymentValue { get; set; }

        /// <summary>
        /// Valor de Multa
        /// </summary>
        public decimal FineValue { get; set; }
        
        /// <summary>
        /// Valor Nominal
        /// </summary>
        public decimal NominalValue { get; set; }

        /// <summary>
        /// Valor Atualizado
        /// </summary>
        public decimal UpdatedValue { get; set; }

        /// <summary>
        /// Total of the reductions applied to the amount due. It is a non-nullable decimal: when
        /// the field is absent it stays 0, and an explicit JSON null fails deserialization under
        /// Newtonsoft.Json. So 0 cannot tell a missing value from a real zero rebate.
        /// </summary>
        public decimal TotalRebateValue { get; set; }

        /// <summary>
        /// Total of the additions applied to the amount due. Like TotalRebateValue, it defaults to
        /// 0 when absent and fails on an explicit null. Unlike MaxPaymentValue and MinPaymentValue,
        /// which are strings, it needs no parsing.
        /// </summary>
        public decimal TotalAddedValue { get; set; }

        /// <summary>
        /// Data de Quitação
        /// </summary>
        public string SettlementDate { get; set; }

        /// <summary>
        /// Data de Vencimento
        /// </summary>
        public System.DateTime DueDate { get; set; }

        /// <summary>
        /// Próxima Quitação
        /// </summary>
        public string NextSettlement { get; set; }

        /// <summary>
        /// Linha Digitável
        /// </summary>
        public string DigitableLine { get; set; }

        /// <summary>
        /// Valor do Pagamento
        /// </summary>
        public decimal Value { get; set; }

        /// <summary>
        /// Valor Máximo do Pagamento
        /// </summary>
        public string MaxValue { get; set; }

        /// <summary>
        /// Valor Mínimo do Pagamento
        /// </summary>
        public string MinValue { get; set; }

        /// <summary>
        /// Informa se o Pagamento Foi Realizado
        /// </summary>
        public bool PaymentWasMade { get; set; }


    }
}
