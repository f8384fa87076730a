using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class WebhookBilletStatus : WebhookRequest
    {
        /// <summary>
        /// Nosso Número (Identificador atribuído às Ordens de Pagamento de Boleto)
        ///Este número é o identificador de uma Ordem de Pagamento de boleto, tendo que ser único por beneficiário. 
        ///Está limitado a 12 dígitos e as séries 900, 910 e 920 são reservadas para o uso da própria FitBank.
        /// </summary>
        public string BoletoDocumentNumber { get; set; }

        /// <summary>
        /// Valor Principal (Valor Original do Documento Financeiro)
        ///Este valor explicita o montante original do Documento Financeiro que a Ordem de Pagamento de Boleto está atrelada.
        ///É um número decimal, com duas casas de precisão.
        /// </summary>
        public decimal? PrincipalValue { get; set; }

        /// <summary>
        /// Valor de Juros (Juros de Perda de Tempo)
        /// Este valor indica o montante de juros aplicado ao Documento Original caso esteja vigente no momento do registro.
        ///É um número decimal, com duas casas de precisão.
        /// </summary>
        public decimal? InterestValue { get; set; }

        /// <summary>
        /// Valor de Multa (Multa por Atraso)
        /// Este valor indica o montante de multa aplicado ao Documento Original 
        /// caso esteja vigente no momento do registro.
        /// </summary>
        public decimal? FineValue { get; set; }

        /// <summary>
        /// Código de Barras (Declaração do Código de Barras)
        /// Este campo indica o Código de Barras do Boleto a ser emitido. 
        /// Serve como token único para o pagamento do Boleto, sendo também usado em outros meios de pagamentos digitais.
        /// </summary>
        public string Barcode { get; set; }

        /// <summary>
        /// Data de Vencimento (Data de Vencimento)
        /// Este campo informa a data limite para efetuar o pagamento sem incorrer em atrasos. 
        /// </summary>
        public DateTime DueDate { get; set; }

        /// <summary>
        ///Linha Digitável (Linha Digitável do Boleto Bancário)
        ///Este campo informa a Linha Digitável do boleto, 
        /// que é um meio também único de identificar e de efetuar o pagamento do Boleto.
        /// </summary>
        public string DigitableLine { get; set; }

        /// <summary>
        /// Códigos de Retorno (Códigos de Retornos do Registro do Boleto)
        /// Este campo informa uma lista de códigos de retorno do registro do Boleto Bancário. 
        /// Os códigos são sequenciais, numéricos, e informados todos em um único campo separados por vírgula. 
        /// Mais detalhes sobre estes códigos possíveis estão na seção de tabelas anexas.
        /// </summary>
        public List<string> ReturnCodes { get; set; }

        /// <summary>
        /// Código do Banco do Pagador (Código do banco de quem efetuou o pagamento)
        /// Este campo é destinado ao código do banco pagador 
        /// (pensando na interoperabilidade do sistema)
        /// </summary>
        public string PayerBankCode { get; set; }

        /// <summary>
        /// Código da Agência do Banco do Pagador (Código da agência do banco pagador)
        /// Este campo é destinado ao código do número da Agência Bancária que efetuou o pagamento.
        /// </summary>
        public string PayerBankBranchCode { get; set; }

        /// <summary>
        /// CNPJ do Recebedor (CNPJ de quem recebeu o pagamento do Boleto)
        /// Este campo registra o CNPJ da Instituição Financeira que efetuou o recebimento.
        /// </summary>
        public string ReceiverTaxNumber { get; set; }

        /// <summary>
        /// Nome do Recebedor(Nome de quem recebeu o pagamento do Boleto)
        /// Este campo registra o Nome da Instituição Financeira que efetuou o recebimento.
        /// </summary>
        public string ReceiverName { get; set; }

        /// <summary>
        /// Código do Banco do Recebedor (Código do banco de quem recebeu o pagamento do Boleto)
        /// Este campo é destinado ao código do banco Recebedor (pensando na interoperabilidade do sistema)
        /// </summary>
        public string ReceiverBank { get; set; }

        /// <summary>
        /// Código da Agência do Banco do Recebedor (Código da agência do banco recebedor)
        /// Este campo é destinado ao código do número da Agência Bancária que efetuou o recebimento.
        /// </summary>
        public string ReceiverBankBranch { get; set; }

        /// <summary>
        /// Código da Conta do Banco do Recebedor (Código da conta do banco recebedor)
        /// Este campo é destinado ao código do número da conta do banco que efetuou o Recebimento.
        /// </summary>
        public string ReceiverBankAccount { get; set; }

        /// <summary>
        /// Código do Dígito Verificador do Banco do Recebedor (Código do dígito verificador do banco recebedor)
        /// Este campo é destinado ao código do dígito verificador da conta do banco que efetuou o Recebimento.
        /// </summary>
        public string ReceiverBankDigit { get; set; }

        /// <summary>
        /// Email do Pagador (Declaração do Email do Pagador do Boleto)
        /// Este campo indica o email do pagador que está efetuando o pagamento do Boleto.
        /// </summary>
        public string CustomerMail { get; set; }

        /// <summary>
        /// Nome do Pagador (Declaração do Nome do Pagador do Boleto)
        /// Este campo indica o nome do pagador que está efetuando o pagamento do Boleto.
        /// </summary>
        public string CustomerName { get; set; }

        /// <summary>
        /// Telefone do Pagador (Declaração do Telefone do Pagador do Boleto)
        /// Este campo indica o telefone do pagador que está efetuando o pagamento do Boleto.
        /// </summary>
        public string CustomerPhone { get; set; }

        /// <summary>
        /// CPF/CNPJ do Pagador (Declaração de CPF/CNPJ do Pagador do Boleto)
        /// Este campo indica o CPF ou CNPJ do pagador que está efetuando o pagamento do Boleto.
        /// </summary>
        public string CustomerTaxNumber { get; set; }

        /// <summary>
        /// Taxa do Boleto (Desconto Administrativo)
        /// Este campo indica o valor em espécie descontado do boleto a título de remuneração pelo serviço de gestão de cobrança.
        /// </summary>
        public decimal? RateValue { get; set; }

        /// <summary>
        /// Linha 1 do Endereço do Pagador (Declaração da Linha 1 do Endereço do Pagador do Boleto)
        /// Este campo indica o endereço do pagador que está efetuando o pagamento do Boleto.
        /// </summary>
        public string AddressLine1 { get; set; }

        /// <summary>
        /// Linha 2 do Endereço do Pagador (Declaração da Linha 2 do Endereço do Pagador do Boleto)
        /// Este campo indica o complemento do endereço do pagador que está efetuando o pagamento do Boleto.
        /// </summary>
        public string AddressLine2 { get; set; }

        /// <summary>
        /// Cidade do Endereço do Pagador (Cidade do Endereço do Pagador do Boleto)
        /// Este campo indica a cidade do pagador que está efetuando o pagamento do Boleto.
        /// </summary>
        public string AddressCity { get; set; }

        /// <summary>
        /// Estado do Endereço do Pagador (Estado do Endereço do Pagador do Boleto)
        /// Este campo indica o estado do pagador que está efetuando o pagamento do Boleto.
        /// </summary>
        public string AddressState { get; set; }

        /// <summary>
        /// Bairro do Endereço do Pagador (Bairro do Endereço do Pagador do Boleto)
        /// Este campo indica o bairro do pagador que está efetuando o pagamento do Boleto.
        /// </summary>
        public string AddressNeighborhood { get; set; }

        /// <summary>
        /// Tipo pagamento divergente (Tipo da aceitação do valor recebido)
        /// Este campo indica se o boleto autoriza o pagador efetuar o pagamento de um valor divergente
        /// </summary>
        public int? DivergentPaymentType { get; set; }

        /// <summary>
        /// Valor de pagamento mínimo (Valor mínimo de pagamento do boleto)
        /// Este campo indica o valor mínimo de pagamento do boleto.
        /// </summary>
        public decimal? MinPaymentValue { get; set; }

        /// <summary>
        /// Valor de pagamento máximo (Valor máximo de pagamento do boleto)
        /// Este campo indica o valor máximo de pagamento do boleto.
        /// </summary>
        public decimal? MaxPaymentValue { get; set; }

        /// <summary>
        /// Lista de notificação de novos serviços / Super App
        /// </summary>
        public List<BilletProduct> Products { get; set; }

        /// <summary>
        /// Lista de tags
        /// </summary>
        public List<string> Tags { get; set; }

        /// <summary>
        /// Non-nullable: a payload without PartnerId deserializes to 0 rather than null.
        /// </summary>
        public int PartnerId { get; set; }

        public string DocumentNumber { get; set; }

        public string Identifier { get; set; }

        public int? EntryId { get; set; }

        /// <summary>
        /// Status arrives as text here, while WebhookBilletChange carries Status as an int, so
        /// values can't be compared across the two without conversion.
        /// </summary>
        public string Status { get; set; }

        public decimal? TotalValue { get; set; }

        /// <summary>
        /// PaymentDate is a string, unlike the DateTime fields around it, so no date parsing
        /// happens during deserialization and the format is left to the caller.
        /// </summary>
        public string PaymentDate { get; set; }

        /// <summary>
        /// An int, not a decimal like the other money fields; a fractional value in this field
        /// would not fit this type.
        /// </summary>
        public int? FineInterest { get; set; }

        public decimal? DiscountValue { get; set; }

        /// <summary>
        /// DiscountValue, DiscountValue2 and DiscountValue3 pair by suffix with DiscountDate,
        /// DiscountDate2 and DiscountDate3.
        /// </summary>
        public decimal? DiscountValue2 { get; set; }

        public decimal? DiscountValue3 { get; set; }

        public DateTime? DiscountDate { get; set; }

        public DateTime? DiscountDate2 { get; set; }

        public DateTime? DiscountDate3 { get; set; }

        public decimal? RebateValue { get; set; }

        /// <summary>
        /// IofValue and PaidValue are strings while the other amounts are decimal?, so sums with
        /// PrincipalValue need an explicit parse first.
        /// </summary>
        public string IofValue { get; set; }

        public string PaidValue { get; set; }

        public decimal? OtherValues { get; set; }

        public DateTime? CreditDate { get; set; }

        public DateTime? OccurrenceDate { get; set; }

        public string URL { get; set; }

        /// <summary>
        /// BankCode, BankBranch, BankAccount and BankAccountDigit sit beside the separate Receiver*
        /// and Payer* bank fields above; keep them distinct.
        /// </summary>
        public string BankCode { get; set; }

        public string BankBranch { get; set; }

        public string BankAccount { get; set; }

        public string BankAccountDigit { get; set; }

        /// <summary>
        /// ReturnCode is a single value, distinct from the ReturnCodes list above; both may be
        /// filled on the same message.
        /// </summary>
        public string ReturnCode { get; set; }

        public string ReturnMessage { get; set; }

        public string PaymentProtocol { get; set; }
    }
}
