using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.FitBank
{
    /// <summary>
    /// Classe que representa o produto (dados do pagador) do boleto
    /// </summary>
    public class BilletProduct
    {
        /// <summary>
        /// Identificação do tipo de entidade do fornecedor
        /// </summary>
        public int SellerPersonType { get; set; }

        /// <summary>
        /// Nome do cedente
        /// </summary>
        public string SellerName { get; set; }

        /// <summary>
        /// Número do CPF/CNPJ do fornecedor
        /// </summary>
        public string SellerTaxNumber { get; set; }

        /// <summary>
        /// Identificação do tipo de entidade do recebedor
        /// </summary>
        public int ReceiverPersonType { get; set; }

        /// <summary>
        /// Nome do recebedor
        /// </summary>
        public string ReceiverName { get; set; }

        /// <summary>
        /// Número do CPF/CNPJ do recebedor
        /// </summary>
        public string ReceiverTaxNumber { get; set; }

        /// <summary>
        /// Referência do boleto
        /// </summary>
        public string Reference { get; set; }

        /// <summary>
        /// Código do produto
        /// </summary>
        public string ProductCode { get; set; }	

        /// <summary>
        /// Nome do produto
        /// </summary>
        public string ProductName { get; set; }

        /// <summary>
        /// Quantidade do produto
        /// </summary>
        public double ProductQty { get; set; }

        /// <summary>
        /// Valor do produto
        /// </summary>
        public decimal ProductValue { get; set; }

        /// <summary>
        /// Tipo de pagamento automático
        /// </summary>
        public int? AutomaticType { get; set; }

        /// <summary>
        /// Tipo de conta
        /// </summary>
        public int? AccountType { get; set; }

        /// <summary>
        /// Tipo de valor do produto a ser transferido
        /// </summary>
        public int? ProductRateValueToTransfer { get; set; }

        /// <summary>
        /// Valor do produto
        /// </summary>
        public decimal? ProductRateValue { get; set; }   

        /// <summary>
        /// Percentual de multa a ser dividido
        /// </summary>
        public decimal? FineSplitPercent { get; set; }

        /// <summary>
        /// Percentual de juros a ser dividido
        /// </summary>
        public decimal? InterestSplitPercent { get; set; }
    }

    /// <summary>
    /// Classe que representa a operação de variável do boleto
    /// </summary>
    public class BilletOperationVariable
    {
        /// <summary>
        /// Chave
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Valor
        /// </summary>
        public int Value { get; set; }
    }

    /// <summary>
    /// Adjustment applied to a bank slip, where Type names the kind of change (for example
    /// Abatimento or Desconto) and Value carries its amount. Value is a string, not a number,
    /// unlike the integer amounts in BilletInInfo and the decimal amounts in BilletProduct. Callers
    /// must parse it themselves and decide how to treat an empty, null or malformed value, since
    /// nothing here validates it. Keep the parse culture explicit: a string such as "10,50" and one
    /// such as "10.50" read differently under Brazilian and invariant cultures, and a wrong choice
    /// can scale the amount by a hundred. Type is also free text, so a check against the expected
    /// names must handle unknown values and casing rather than assume only the two listed kinds
    /// arrive. Two adjustments of the same Type are not merged or rejected by this class; any
    /// summing or deduplication belongs to the caller. Because both members are reference types
    /// with no defaults, a freshly created instance has both null until they are assigned or
    /// deserialized.
    /// </summary>
    public class BilletChange
    {
        /// <summary>
        /// Tipo do ajuste: Abatimento, Desconto
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Valor do ajuste
        /// </summary>
        public string Value { get; set; }
    }

    /// <summary>
    /// Classe que representa o retorno dos objetos boleto de entrada e saída da fitbank
    /// </summary>
    public class BilletInInfo
    {
        /// <summary>
        /// Identificador do boleto de entrada
        /// </summary>
        public int BoletoInId { get; set; }

        /// <summary>
        /// Identificador da operação
        /// </summary>
        public int OperationId { get; set; }

        /// <summary>
        /// Data de vencimento
        /// </summary>
        public DateTime DueDate { get; set; }

        /// <summary>
        /// Data da liquidação
        /// </summary>
        public DateTime PaymentDate { get; set; }

        /// <summary>
        /// Data do crédito
        /// </summary>
        public DateTime CreditDate { get; set; }

        /// <summary>
        /// Data da emissão do boleto
        /// </summary>
        public DateTime CreationDate { get; set; }

        /// <summary>
        /// Valor principal (Nominal)
        /// </summary>
        public int PrincipalValue { get; set; }

        /// <summary>
        /// Data de Cobrança de Juros
        /// </summary>
        public DateTime InterestDate { get; set; }

        /// <summary>
        /// Valor do Juros
        /// </summary>
        public int InterestValue { get; set; }

        /// <summary>
        /// Valor Percentual do Juros
        /// </summary>
        public int InterestPercent { get; set; }

        /// <summary>
        /// Data de Multa
        /// </summary>
        public DateTime FineDate { get; set; }

        /// <summary>
        /// Valor da Multa
        /// </summary>
        public int FineValue { get; set; }

        /// <summary>
        /// Valor Percentual da Multa
        /// </summary>
        public int FinePercent { get; set; }

        /// <summary>
        /// Valor atualizado (Atualizado)
        /// </summary>
        public int TotalValue { get; set; }

        /// <summary>
        /// Valor de Decréscimo
        /// </summary>
        public int RebateValue { get; set; }

        /// <summary>
        /// Valor pago
        /// </summary>
        public int PaidValue { get; set; }

        /// <summary>
        /// Identificador da situação atual do boleto
        /// </summary>
        public int Status { get; set; }

        /// <summary>
        /// Indica para qual Email o boleto será enviado
        /// </summary>
        public string MailToSend { get; set; }

        /// <summary>
        /// Indica para qual número de celular para envio da mensagem de texto com o download do boleto
        /// </summary>
        public string PhoneToSend { get; set; }

        /// <summary>
        /// Número do documento (Nosso Número)
        /// </summary>
        public string OurNumber { get; set; }

        /// <summary>
        /// Identificador do boleto para caso seja necessário buscar as informações dele
        /// </summary>
        public string Identifier { get; set; }

        /// <summary>
        /// Código de barras
        /// </summary>
        public string Barcode { get; set; }

        /// <summary>
        /// Linha digitável
        /// </summary>
        public string DigitableLine { get; set; }

        /// <summary>
        /// Url para download do boleto específico
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// Nome do sacado
        /// </summary>
        public string CustomerName { get; set; }

        /// <summary>
        /// Número do CPF/CNPJ do sacado
        /// </summary>
        public string CustomerTaxNumber { get; set; }

        /// <summary>
        /// Tipo de carga de pagamento divergente
        /// </summary>
        public int DivergentPaymentType { get; set; }

        /// <summary>
        /// Quando o tipo de pagamento divergente estiver com a opção de Perseguição, pode enviar o percentual mínimo que o cliente deve pagar
        /// </summary>
        public decimal MinPaymentValue { get; set; }

        /// <summary>
        /// Quando o tipo de pagamento divergente estiver com a opção de Perseguição ou Intervalo, pode enviar o percentual máximo que o cliente poderá pagar
        /// </summary>
        public decimal MaxPaymentValue { get; set; }

        /// <summary>
        /// Lista de produtos do boleto
        /// </summary>
        public List<BilletProduct> Products { get; set; }
    }
}
