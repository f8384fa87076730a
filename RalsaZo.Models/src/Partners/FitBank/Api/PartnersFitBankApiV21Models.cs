using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.FitBank.Api
{
    /// <summary>
    /// PaymentDARFGenerate response.
    /// </summary>
    public class PaymentDARFGenerateResponse : BasePaymentTaxOperationResponse
    {
        /// <summary>
        /// Id de operação.
        /// </summary>
        public int EntryId { get; set; }
    }
}
namespace RalsaZo.Models.Partners.FitBank.Api
{
    /// <summary>
    /// PaymentGPSGenerate request.
    /// </summary>
    public class PaymentGPSGenerateRequest : BasePaymentTaxOperationRequest
    {
        /// <summary>
        /// Multa e juros.
        /// </summary>
        public int FineInterestValue { get; set; }

        /// <summary>
        /// Outros valores.
        /// </summary>
        public int OtherValues { get; set; }

        /// <summary>
        /// Alíquota.
        /// </summary>
        public decimal RateValue { get; set; }

        /// <summary>
        /// Data de competência.
        /// </summary>
        public string DueDate { get; set; }

        /// <summary>
        /// Código de pagamento.
        /// </summary>
        public string PaymentCode { get; set; }

        /// <summary>
        /// Número de referência.
        /// </summary>
        public string ReferenceNumber { get; set; }

        /// <summary>
        /// Data recolhimento.
        /// </summary>
        public string JurisdictionDate { get; set; }

        /// <summary>
        /// Tipo de documento do contribuinte.
        /// </summary>
        public int ContributorDocumentType { get; set; }
    }
}
namespace RalsaZo.Models.Partners.FitBank.Api
{
    /// <summary>
    /// PaymentGPSGenerate response.
    /// </summary>
    public class PaymentGPSGenerateResponse : BasePaymentTaxOperationResponse
    {
    }
}
namespace RalsaZo.Models.Partners.FitBank.Api
{
    /// <summary>
    /// PaymentGAREGenerate request.
    /// </summary>
    public class PaymentGAREGenerateRequest : BasePaymentTaxOperationRequest
    {
        /// <summary>
        /// Número de referência.
        /// </summary>
        public string ReferenceNumber { get; set; }

        /// <summary>
        /// Multa.
        /// </summary>
        public int FineValue { get; set; }

        /// <summary>
        /// Juros.
        /// </summary>
        public int InterestValue { get; set; }

        /// <summary>
        /// Valor total.
        /// </summary>
        public decimal TotalValue { get; set; }

        /// <summary>
        /// Alíquota.
        /// </summary>
        public decimal RateValue { get; set; }

        /// <summary>
        /// Data de competência.
        /// </summary>
        public string DueDate { get; set; }

        /// <summary>
        /// Código da receita.
        /// </summary>
        public string CodeRevenue { get; set; }

        /// <summary>
        /// Inscrição estadual do contribuinte
        /// </summary>
        public string StateRegistration { get; set; }

        /// <summary>
        /// Débito ativo.
        /// </summary>
        public string ActiveDebit { get; set; }

        /// <summary>
        /// Número da notificação.
        /// </summary>
        public string QuoteNumberNotification { get; set; }

        /// <summary>
        /// Tipo da GARE.
        /// </summary>
        public int GareType { get; set; }
    }
}
namespace RalsaZo.Models.Partners.FitBank.Api
{
    /// <summary>
    /// PaymentGAREGenerate response.
    /// </summary>
    public class PaymentGAREGenerateResponse : BasePaymentTaxOperationResponse
    {
    }
}
namespace RalsaZo.Models.Partners.FitBank.Api
{
    /// <summary>
    /// PaymentFGTSGenerate request.
    /// </summary>
    public class PaymentFGTSGenerateRequest : BasePaymentTaxOperationRequest
    {
        /// <summary>
        /// Código da receita.
        /// </summary>
        public string CodeRevenue { get; set; }

        /// <summary>
        /// Código de barras.
        /// </summary>
        public string Barcode { get; set; }

        /// <summary>
        /// Identificador do FGTS.
        /// </summary>
        public string FgtsIdentifier { get; set; }

        /// <summary>
        /// Código de conectividade social.
        /// </summary>
        public int SocialConnectivityCode { get; set; }

        /// <summary>
        /// Dígito de conectividade social.
        /// </summary>
        public int SocialConnectivityDigit { get; set; }
    }
}
namespace RalsaZo.Models.Partners.FitBank.Api
{
    /// <summary>
    /// PaymentFGTSGenerate response.
    /// </summary>
    public class PaymentFGTSGenerateResponse : BasePaymentTaxOperationResponse
    {
    }
}
namespace RalsaZo.Models.Partners.FitBank.Api
{
    /// <summary>
    /// PaymentDARJGenerate request.
    /// </summary>
    public class PaymentDARJGenerateRequest : BasePaymentTaxOperationRequest
    {
        /// <summary>
        /// Número de referência.
        /// </summary>
        public string ReferenceNumber { get; set; }

        /// <summary>
        /// Multa.
        /// </summary>
        public int FineValue { get; set; }

        /// <summary>
        /// Juros.
        /// </summary>
        public int InterestValue { get; set; }

        /// <summary>
        /// Valor monetário
        /// </summary>
        public int MonetaryValue { get; set; }

        /// <summary>
        /// Valor total.
        /// </summary>
        public decimal TotalValue { get; set; }

        /// <summary>
        /// Alíquota
        /// </summary>
        public decimal RateValue { get; set; }

        /// <summary>
        /// Data de competência.
        /// </summary>
        public string DueDate { get; set; }

        /// <summary>
        /// Código da receita.
        /// </summary>
        public string CodeRevenue { get; set; }

        /// <summary>
        /// Inscrição estadual do contribuinte
        /// </summary>
        public string StateRegistration { get; set; }

        /// <summary>
        /// Tipo do documento de origem.
        /// </summary>
        public int OriginDocument { get; set; }
    }
}
namespace RalsaZo.Models.Partners.FitBank.Api
{
    /// <summary>
    /// PaymentDARJGenerate response.
    /// </summary>
    public class PaymentDARJGenerateResponse : BasePaymentTaxOperationResponse
    {
    }
}
namespace RalsaZo.Models.Partners.FitBank.Api
{
    /// <summary>
    /// PaymentAllGenerate request.
    /// </summary>
    public class PaymentAllGenerateRequest : BaseApiRequest
    {
        /// <summary>
        /// Json de boletos de saída.
        /// </summary>
        public PaymentBilletOutGenerateRequest JsonOperationBoletoOuts { get; set; }
        /// <summary>
        /// Json de DARFs.
        /// </summary>
        public PaymentDARFGenerateRequest JsonOperationDARFs { get; set; }
        /// <summary>
        /// Json de GPSs.
        /// </summary>
        public PaymentGPSGenerateRequest JsonOperationGPSs { get; set; }
        /// <summary>
        /// Json de GAREs.
        /// </summary>
        public PaymentGAREGenerateRequest JsonOperationGAREs { get; set; }
        /// <summary>
        /// Json de FGTSs.
        /// </summary>
        public PaymentFGTSGenerateRequest JsonOperationFGTSs { get; set; }
        /// <summary>
        /// Json de DARJs.
        /// </summary>
        public PaymentDARJGenerateRequest JsonOperationDARJs { get; set; }
    }
}
namespace RalsaZo.Models.Partners.FitBank.Api
{
    /// <summary>
    /// PaymentAllGenerate response.
    /// </summary>
    public class PaymentAllGenerateResponse :  BasePaymentTaxOperationResponse
    {
        /// <summary>
        /// EntryId.
        /// </summary>
        public int EntryId { get; set; }
    }
}
namespace RalsaZo.Models.Partners.FitBank.Api
{
    /// <summary>
    /// PaymentInfosGetByBarcode request.
    /// </summary>
    public class PaymentInfosGetByBarcodeRequest : BaseApiRequest
    {
        /// <summary>
        /// Código de barras.
        /// </summary>
        public string Barcode { get; set; }
    }
    /// <summary>
    /// PaymentInfosGetByBarcode response.
    /// </summary>
    public class PaymentInfosGetByBarcodeResponse: BaseApiResponse
    {
        /// <summary>
        /// Dados da consulta.
        /// </summary>
        public string Infos { get; set; }
    }
    /// <summary>
    /// PaymentInfosCIPGetByBarcode request.
    /// </summary>
    public class PaymentInfosCIPGetByBarcodeRequest : BaseApiRequest
    {
        /// <summary>
        /// Cpf/Cnpj.
        /// </summary>
        public string TaxNumber { get; set; }
        /// <summary>
        /// Código de barras.
        /// </summary>
        public string Barcode { get; set; }
    }
    /// <summary>
    /// PaymentInfosCIPGetByBarcode response.
    /// </summary>
    public class PaymentInfosCIPGetByBarcodeResponse : BaseApiResponse
    {
        /// <summary>
        /// Dados da consulta.
        /// </summary>
        public string Infos { get; set; }
    }
    /// <summary>
    /// PaymentBilletOutGetByBarcode request.
    /// </summary>
    public class PaymentBilletOutGetByBarcodeRequest : BaseApiRequest
    {
        /// <summary>
        /// Código de barras.
        /// </summary>
        public string Barcode { get; set; }
    }
    /// <summary>
    /// PaymentBilletOutGetByBarcode response.
    /// </summary>
    public class PaymentBilletOutGetByBarcodeResponse : BaseApiResponse
    {
        /// <summary>
        /// Dados da consulta.
        /// </summary>
        public string Boletos { get; set; }
    }
}
namespace RalsaZo.Models.Partners.FitBank.Api
{
    /// <summary>
    /// PaymentAllGet request.
    /// </summary>
    public class PaymentAllGetRequest : BaseApiRequest
    {
        /// <summary>
        /// Data inicial de emissão.
        /// </summary>
        public string InitialDate { get; set; }
        /// <summary>
        /// Data final de emissão.
        /// </summary>
        public string FinalDate { get; set; }
        /// <summary>
        /// Data inicial de pagamento.
        /// </summary>
        public string InitialPaymentDate { get; set; }
        /// <summary>
        /// Data final de pagamento.
        /// </summary>
        public string FinalPaymentDate { get; set; }
        /// <summary>
        /// Cpf/Cnpj.
        /// </summary>
        public string TaxNumber { get; set; }
        /// <summary>
        /// Data inicial do agendamento.
        /// </summary>
        public string InicialDate { get; set; }
        /// <summary>
        /// Banco.
        /// </summary>
        public string Bank { get; set; }
        /// <summary>
        /// Agência.
        /// </summary>
        public string BankBranch { get; set; }
        /// <summary>
        /// Conta.
        /// </summary>
        public string BankAccount { get; set; }
        /// <summary>
        /// Dígito da conta.
        /// </summary>
        public string BankAccountDigit { get; set; }
    }
    /// <summary>
    /// PaymentAllGet response.
    /// </summary>
    public class PaymentAllGetResponse : BaseApiResponse
    {
        /// <summary>
        /// Dados da consulta.
        /// </summary>
        public string Payments { get; set; }
    }
}
namespace RalsaZo.Models.Partners.FitBank.Api
{
    /// <summary>
    /// PaymentBilletOutGetById request.
    /// </summary>
    public class PaymentBilletOutGetByIdRequest : BaseApiRequest
    {
        /// <summary>
        /// Número de documento.
        /// </summary>
        public string DocumentNumber { get; set; }
    }
    /// <summary>
    /// PaymentBilletOutGetById response.
    /// </summary>
    public class PaymentBilletOutGetByIdResponse : BaseApiResponse
    {
        /// <summary>
        /// Dados da consulta.
        /// </summary>
        public string Titulo { get; set; }
    }
}
namespace RalsaZo.Models.Partners.FitBank.Api
{
    /// <summary>
    /// PaymentDARFGetById request.
    /// </summary>
    public class PaymentDARFGetByIdRequest : BaseApiRequest
    {
        /// <summary>
        /// Número de documento.
        /// </summary>
        public string DocumentNumber { get; set; }
    }
    /// <summary>
    /// PaymentDARFGetById response.
    /// </summary>
    public class PaymentDARFGetByIdResponse : BaseApiResponse
    {
        /// <summary>
        /// Dados da consulta.
        /// </summary>
        public string DARF { get; set; }
    }
}
namespace RalsaZo.Models.Partners.FitBank.Api
{
    /// <summary>
    /// PaymentGAREGetById request.
    /// </summary>
    public class PaymentGAREGetByIdRequest : BaseApiRequest
    {
        /// <summary>
        /// Número de documento.
        /// </summary>
        public string DocumentNumber { get; set; }
    }
    /// <summary>
    /// PaymentGAREGetById response.
    /// </summary>
    public class PaymentGAREGetByIdResponse : BaseApiResponse
    {
        /// <summary>
        /// Dados da consulta.
        /// </summary>
        public string GARE { get; set; }
    }
}
namespace RalsaZo.Models.Partners.FitBank.Api
{
    /// <summary>
    /// PaymentGPSGetById request.
    /// </summary>
    public class PaymentGPSGetByIdRequest : BaseApiRequest
    {
        /// <summary>
        /// Número de documento.
        /// </summary>
        public string DocumentNumber { get; set; }
    }
    /// <summary>
    /// PaymentGPSGetById response.
    /// </summary>
    public class PaymentGPSGetByIdResponse : BaseApiResponse
    {
        /// <summary>
        /// Dados da consulta.
        /// </summary>
        public string GPS { get; set; }
    }
}
namespace RalsaZo.Models.Partners.FitBank.Api
{
    /// <summary>
    /// PaymentDARJGetById request.
    /// </summary>
    public class PaymentDARJGetByIdRequest : BaseApiRequest
    {
        /// <summary>
        /// Número de documento.
        /// </summary>
        public string DocumentNumber { get; set; }
    }
    /// <summary>
    /// PaymentDARJGetById response.
    /// </summary>
    public class PaymentDARJGetByIdResponse : BaseApiResponse
    {
        /// <summary>
        /// Dados da consulta.
        /// </summary>
        public string DARJ { get; set; }
    }
}
namespace RalsaZo.Models.Partners.FitBank.Api
{
    /// <summary>
    /// PaymentFGTSGetById request.
    /// </summary>
    public class PaymentFGTSGetByIdRequest : BaseApiRequest
    {
        /// <summary>
        /// Número de documento.
        /// </summary>
        public string DocumentNumber { get; set; }
    }
    /// <summary>
    /// PaymentFGTSGetById response.
    /// </summary>
    public class PaymentFGTSGetByIdResponse : BaseApiResponse
    {
        /// <summary>
        /// Dados da consulta.
        /// </summary>
        public string FGTS { get; set; }
    }
}
namespace RalsaZo.Models.Partners.FitBank.Api
{
    /// <summary>
    /// PaymentDARFGetByInformations request.
    /// </summary>
    public class PaymentDARFGetByInformationsRequest : BaseApiRequest
    {
        /// <summary>
        /// Data de competência.
        /// </summary>
        public string DueDate { get; set; }
        /// <summary>
        /// Valor principal.
        /// </summary>
        public decimal PrincipalValue { get; set; }
        /// <summary>
        /// Cpf/Cnpj do contribuinte.
        /// </summary>
        public string TaxContributor { get; set; }
        /// <summary>
        /// Número de referência.
        /// </summary>
        public string ReferenceNumber { get; set; }
        /// <summary>
        /// Período de apuração.
        /// </summary>
        public string CalculationPeriod { get; set; }
    }
    /// <summary>
    /// PaymentDARFGetByInformations response.
    /// </summary>
    public class PaymentDARFGetByInformationsResponse : BaseApiResponse
    {
        /// <summary>
        /// Dados da consulta.
        /// </summary>
        public string DARFs { get; set; }
    }
}
namespace RalsaZo.Models.Partners.FitBank.Api
{
    /// <summary>
    /// PaymentExpectedDateGet request.
    /// </summary>
    public class PaymentExpectedDateGetRequest: BaseApiRequest
    {
        /// <summary>
        /// Data de pagamento.
        /// </summary>
        public string ActualDatePayment { get; set; }
        /// <summary>
        /// Código de barras.
        /// </summary>
        public string BarCode { get; set; }
    }
    /// <summary>
    /// PaymentExpectedDateGet response.
    /// </summary>
    public class PaymentExpectedDateGetResponse : BaseApiResponse
    {
        /// <summary>
        /// Data esperada do pagamento.
        /// </summary>
        public string ExpectedDatePayment { get; set; }
    }
}
namespace RalsaZo.Models.Partners.FitBank.Api
{
    /// <summary>
    /// PaymentBilletOutCancel request.
    /// </summary>
    public class PaymentBilletOutCancelRequest : BaseApiRequest
    {
        /// <summary>
        /// Número de documento.
        /// </summary>
        public string DocumentNumber { get; set; }
    }
    /// <summary>
    /// PaymentBilletOutCancel response.
    /// </summary>
    public class PaymentBilletOutCancelResponse : BaseApiResponse
    {
    }
}
namespace RalsaZo.Models.Partners.FitBank.Api
{
    /// <summary>
    /// PaymentGPSCancel request.
    /// </summary>
    public class PaymentGPSCancelRequest : BaseApiRequest
    {
        /// <summary>
        /// Número de documento.
        /// </summary>
        public string DocumentNumber { get; set; }
    }
    /// <summary>
    /// PaymentGPSCancel response.
    /// </summary>
    public class PaymentGPSCancelResponse : BaseApiResponse
    {
    }
}
namespace RalsaZo.Models.Partners.FitBank.Api
{
    /// <summary>
    /// PaymentGARECancel request.
    /// </summary>
    public class PaymentGARECancelRequest : BaseApiRequest
    {
        /// <summary>
        /// Número de documento.
        /// </summary>
        public string DocumentNumber { get; set; }
    }
    /// <summary>
    /// PaymentGARECancel response.
    /// </summary>
    public class PaymentGARECancelResponse : BaseApiResponse
    {
    }
}
namespace RalsaZo.Models.Partners.FitBank.Api
{
    /// <summary>
    /// PaymentFGTSCancel request.
    /// </summary>
    public class PaymentFGTSCancelRequest : BaseApiRequest
    {
        /// <summary>
        /// Número de documento.
        /// </summary>
        public string DocumentNumber { get; set; }
    }
    /// <summary>
    /// PaymentFGTSCancel response.
    /// </summary>
    public class PaymentFGTSCancelResponse : BaseApiResponse
    {
    }
}
namespace RalsaZo.Models.Partners.FitBank.Api
{
    /// <summary>
    /// PaymentDARJCancel request.
    /// </summary>
    public class PaymentDARJCancelRequest : BaseApiRequest
    {
        /// <summary>
        /// Número de documento.
        /// </summary>
        public string DocumentNumber { get; set; }
    }
    /// <summary>
    /// PaymentDARJCancel response.
    /// </summary>
    public class PaymentDARJCancelResponse : BaseApiResponse
    {
    }
}
namespace RalsaZo.Models.Partners.FitBank.Api
{
    /// <summary>
    /// PaymentDARFCancel request.
    /// </summary>
    public class PaymentDARFCancelRequest : BaseApiRequest
    {
        /// <summary>
        /// Número de documento.
        /// </summary>
        public string DocumentNumber { get; set; }
    }
    /// <summary>
    /// PaymentDARFCancel response.
    /// </summary>
    public class PaymentDARFCancelResponse : BaseApiResponse
    {
    }
}
namespace RalsaZo.Models.Partners.FitBank.Api
{
    /// <summary>
    /// BankTransferMoneyTransfer request.
    /// </summary>
    public class BankTransferMoneyTransferRequest : BaseApiRequest
    {
        /// <summary>
        /// Cpf/Cnpj da origem.
        /// </summary>
        public string FromTaxNumber { get; set; }
        /// <summary>
        /// Banco da origem.
        /// </summary>
        public string FromBank { get; set; }
        /// <summary>
        /// Agência da origem.
        /// </summary>
        public string FromBankBranch { get; set; }
        /// <summary>
        /// Conta da origem.
        /// </summary>
        public string FromBankAccount { get; set; }
        /// <summary>
        /// Dígito da conta da origem.
        /// </summary>
        public string FromBankAccountDigit { get; set; }
        /// <summary>
        /// Cpf/Cnpj do destino.
        /// </summary>
        public string ToTaxNumber { get; set; }
        /// <summary>
        /// Nome do beneficiário.
        /// </summary>
        public string ToName { get; set; }
        /// <summary>
        /// Banco de destino.
        /// </summary>
        public string Bank { get; set; }
        /// <summary>
        /// Agência.
        /// </summary>
        public string BankBranch { get; set; }
        /// <summary>
        /// Conta de destino.
        /// </summary>
        public string BankAccount { get; set; }
        /// <summary>
        /// Dígito da conta.
        /// </summary>
        public string BankAccountDigit { get; set; }
        /// <summary>
        /// Tipo de conta.
        /// </summary>
        public int AccountType { get; set; }
        /// <summary>
        /// Valor.
        /// </summary>
        public decimal Value { get; set; }
        /// <summary>
        /// Subtipo.
        /// </summary>
        public int SubType { get; set; }
        /// <summary>
        /// Alíquota.
        /// </summary>
        public int RateValue { get; set; }
        /// <summary>
        /// Código de identificação.
        /// </summary>
        public string Identifier { get; set; }
        /// <summary>
        /// Data de vencimento.
        /// </summary>
        public string DueDate { get; set; }
        /// <summary>
        /// Data do pagamento.
        /// </summary>
        public string PaymentDate { get; set; }
        /// <summary>
        /// Tipo de taxa.
        /// </summary>
        public int RateValueType { get; set; }
        /// <summary>
        /// Tags.
        /// </summary>
        public List<String> Tags { get; set; }
        /// <summary>
        /// Descrição.
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// Cpf/Cnpj do pagador da taxa.
        /// </summary>
        public string FeePayerTaxNumber { get; set; }
        /// <summary>
        /// Nome do pagador da taxa.
        /// </summary>
        public string FeePayerFullName { get; set; }
        /// <summary>
        /// Email do pagador da taxa.
        /// </summary>
        public string FeePayerMail { get; set; }
        /// <summary>
        /// Documento da identidade do pagador da taxa.
        /// </summary>
        public string FeePayerIdentityDocument { get; set; }
        /// <summary>
        /// Nome fantasia do pagador da taxa.
        /// </summary>
        public string FeePayerTradingName { get; set; }
        /// <summary>
        /// Razão socia do pagador da taxa.
        /// </summary>
        public string FeePayerLegalName { get; set; }
        /// <summary>
        /// Telefone do pagador da taxa.
        /// </summary>
        public string FeePayerPhone { get; set; }
        /// <summary>
        /// Banco do pagador da taxa.
        /// </summary>
        public string FeePayerBank { get; set; }
        /// <summary>
        /// Agência do pagador da taxa.
        /// </summary>
        public string FeePayerBankBranch { get; set; }
        /// <summary>
        /// Conta do pagador da taxa.
        /// </summary>
        public string FeePayerBankAccount { get; set; }
        /// <summary>
        /// Dígito da conta do pagador da taxa.
        /// </summary>
        public string FeePayerBankAccountDigit { get; set; }
        /// <summary>
        /// Lista de lançamentos.
        /// </summary>
        public List<PaymentEntries> Entries { get; set; }
        /// <summary>
        /// Se é trransferencia online.
        /// </summary>
        public bool OnlineTransfer { get; set; }
    }
    /// <summary>
    /// BankTransferMoneyTransfer response.
    /// </summary>
    public class BankTransferMoneyTransferResponse : BaseApiResponse
    {
        /// <summary>
        /// Documento
        /// </summary>
        public long DocumentNumber { get; set; }
        /// <summary>
        /// Url
        /// </summary>
        public string Url { get; set; }
        /// <summary>
        /// Se o documento já existe..
        /// </summary>
        public string AlreadyExists { get; set; }
    }
}
namespace RalsaZo.Models.Partners.FitBank.Api
{
    /// <summary>
    /// BankTransferCancel request.
    /// </summary>
    public class BankTransferCancelRequest : BaseApiRequest
    {
        #region Properties
        /// <summary>
        /// Document number.
        /// </summary>
        public string DocumentNumber { get; set; }
        #endregion
    }
    /// <summary>
    /// BankTransferCancel response.
    /// </summary>
    public class BankTransferCancelResponse : BaseApiResponse
    {
    }
}
namespace RalsaZo.Models.Partners.FitBank.Api
{
    /// <summary>
    /// BankTransferGetById request.
    /// </summary>
    public class BankTransferGetByIdRequest : BaseApiRequest
    {
        /// <summary>
        /// Número de documento.
        /// </summary>
        public string DocumentNumber { get; set; }
    }
    /// <summary>
    /// BankTransferGetById response.
    /// </summary>
    public class BankTransferGetByIdResponse : BaseApiResponse
    {
        /// <summary>
        /// Dados da consulta.
        /// </summary>
        public string Transferencias { get; set; }
    }
}
namespace RalsaZo.Models.Partners.FitBank.Api
{
    /// <summary>
    /// BankTransferGet request.
    /// </summary>
    public class BankTransferGetRequest : BaseApiRequest
    {
        #region Properties
        /// <summary>
        /// Document number.
        /// </summary>
        public string DocumentNumber { get; set; }
        /// <summary>
        /// Cpf/Cnpj used as a filter for the query. It is a string, not a number as in
        /// DDAEletronicPayerAddRequest, so leading zeros are kept as given.
        /// </summary>
        public string TaxNumber { get; set; }
        /// <summary>
        /// Data de consulta inicial
        /// </summary>
        public string InitialDate { get; set; }
        /// <summary>
        /// Data de consulta final.
        /// </summary>
        public string FinalDate { get; set; }

        /// <summary>
        /// Start of the payment date range. Like the other dates in this request it is a plain
        /// string, so nothing here checks its format or that it comes before the final date.
        /// </summary>
        public string InitialPaymentDate { get; set; }
        /// <summary>
        /// End of the payment date range. It pairs with InitialPaymentDate and is sent exactly as
        /// the caller sets it.
        /// </summary>
        public string FinalPaymentDate { get; set; }
        /// <summary>
        /// Emission date filter. It is kept as a string, so the caller chooses the date format.
        /// </summary>
        public string EmissionDate { get; set; }
        /// <summary>
        /// Scheduling date filter. It is a plain string and is not checked against the other date
        /// ranges.
        /// </summary>
        public string SchedulingDate { get; set; }
        #endregion
    }

    /// <summary>
    /// BankTransferGet response.
    /// </summary>
    public class BankTransferGetResponse : BaseApiResponse
    {
        /// <summary>
        /// Query result, kept as a single raw string rather than typed objects. Callers must parse
        /// it themselves, as with Transferencias in BankTransferGetByIdResponse.
        /// </summary>
        public string Transferencias { get; set; }

    }
}
namespace RalsaZo.Models.Partners.FitBank.Api
{
    /// <summary>
    /// DDAEletronicPayerAdd request.
    /// </summary>
    public class DDAEletronicPayerAddRequest : BaseApiRequest
    {
        #region Properties
        /// <summary>
        /// TaxNumber.
        /// </summary>
        public long TaxNumber { get; set; }
        /// <summary>
        /// Accounts.
        /// </summary>
        public List<DDAAccount> Accounts { get; set; }
        #endregion
    }
    /// <summary>
    /// DDAEletronicPayerAdd response.
    /// </summary>
    public class DDAEletronicPayerAddResponse : BaseApiResponse
    {
    }
}
namespace RalsaZo.Models.Partners.FitBank.Api
{
    /// <summary>
    /// DDAEletronicPayerCancel request.
    /// </summary>
    public class DDAEletronicPayerCancelRequest : BaseApiRequest
    {
        #region Properties
        /// <summary>
        /// TaxNumber.
        /// </summary>
        public string TaxNumber { get; set; }
        #endregion
    }
    /// <summary>
    /// DDAEletronicPayerCancel response.
    /// </summary>
    public class DDAEletronicPayerCancelResponse : BaseApiResponse
    {
    }
}
namespace RalsaZo.Models.Partners.FitBank.Api
{
    /// <summary>
    /// DDABilletGet Request.
    /// </summary>
    public class DDABilletGetRequest : BaseApiRequest
    {
        #region Properties

        /// <summary>
        /// Número de inscrição eletrônica do pagador.
        /// </summary>
        public long ElectronicPayerTaxNumber { get; set; }

        /// <summary>
        /// Tamanho da página.
        /// </summary>
        public int PageSize { get; set; }

        /// <summary>
        /// Pagina.
        /// </summary>
        public int PageIndex { get; set; }

        /// <summary>
        /// Vencimento inicial.
        /// </summary>
        public string InitialDueDate { get; set; }

        /// <summary>
        /// Vencimento final.
        /// </summary>
        public string FinalDueDate { get; set; }

        /// <summary>
        /// Nome do beneficiário.
        /// </summary>
        public string BeneficiaryName { get; set; }

        /// <summary>
        /// CPF/CNPJ do beneficiário.
        /// </summary>
        public long BeneficiaryTaxNumber { get; set; }
        #endregion
    }
    /// <summary>
    /// DDABilletGet Response.
    /// </summary>
    public class DDABilletGetResponse : BaseApiResponse
    {
        /// <summary>
        /// Payer.
        /// </summary>
        public Payer Payer { get; set; }
        /// <summary>
        /// List of boletos.
        /// </summary>
        public List<DDABillet> Boletos { get; set; }
    }
}
namespace RalsaZo.Models.Partners.FitBank.Api
{
    /// <summary>
    /// DDABilletInfosGet Request.
    /// </summary>
    public class DDABilletInfosGetRequest : BaseApiRequest
    {
        /// <summary>
        /// Pagador.
        /// </summary>
        public string ElectronicPayerTaxNumber { get; set; }
        /// <summary>
        /// Código de barras.
        /// </summary>
        public string Barcode { get; set; }
    }
    /// <summary>
    /// DDABilletInfosGet Response.
    /// </summary>
    public class DDABilletInfosGetResponse : BaseApiResponse
    {
        /// <summary>
        /// Beneficiário.
        /// </summary>
        public DDABilletBeneficiary Beneficiary { get; set; }
        /// <summary>
        /// Pagador.
        /// </summary>
        public Payer Payer { get; set; }
        /// <summary>
        /// Boleto.
        /// </summary>
        public DDABilletInfo Boleto { get; set; }
    }
}
namespace RalsaZo.Models.Partners.FitBank.Api
{
    /// <summary>
    /// WebhookRequest request.
    /// </summary>
    public class WebhookRequest
    {
        /// <summary>
        /// Método.
        /// </summary>
        public string Method { get; set; }
        /// <summary>
        /// Id da Unidade de Negócio.
        /// </summary>
        public int BusinessUnitId { get; set; }
    }
    /// <summary>
    /// WebhookPixKeyAction request.
    /// </summary>
    public class WebhookPixKeyAction: WebhookRequest
    {
        /// <summary>
        /// Status da ação.
        /// </summary>
        public string ActionStatus { get; set; }
        /// <summary>
        /// Action.
        /// </summary>
        public string Action { get; set; }
        /// <summary>
        /// Número do documento.
        /// </summary>
        public int DocumentNumber { get; set; }
        /// <summary>
        /// Valor da chave.
        /// </summary>
        public string PixKeyValue { get; set; }
        /// <summary>
        /// Claim.
        /// </summary>
        public WebhookPixKeyClaim PixkeyClaim { get; set; }
        /// <summary>
        /// Mudança.
        /// </summary>
        public WebhookPixKeyChange PixKeyChange { get; set; }
    }
    /// <summary>
    /// WebhookPixKeyStatus request.
    /// </summary>
    public class WebhookPixKeyStatus : WebhookRequest
    {
        /// <summary>
        /// Valor da chave.
        /// </summary>
        public string PixKey { get; set; }
        /// <summary>
        /// Status da chave.
        /// </summary>
        public string Status { get; set; }
        /// <summary>
        /// Tipo da chave.
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// Código do status.
        /// </summary>
        public int StatusCode { get; set; }
        /// <summary>
        /// Banco.
        /// </summary>
        public string Bank { get; set; }
        /// <summary>
        /// Agência.
        /// </summary>
        public string BankBranch { get; set; }
        /// <summary>
        /// Conta.
        /// </summary>
        public string BankAccount { get; set; }
        /// <summary>
        /// Dígito da conta.
        /// </summary>
        public string BankAccountDigit { get; set; }
    }
    /// <summary>
    /// WebhookPixOut request.
    /// </summary>
    public class WebhookPixOut : WebhookRequest
    {
        /// <summary>
        /// Titular do recebedor.
        /// </summary>
        public string FromName { get; set; }
        /// <summary>
        /// Cpf/Cnpj do recebedor.
        /// </summary>
        public string FromTaxNumber { get; set; }
        /// <summary>
        /// Código do banco do recebedor.
        /// </summary>
        public string FromBankCode { get; set; }
        /// <summary>
        /// ISBP do recebedor.
        /// </summary>
        public string FromISPB { get; set; }
        /// <summary>
        /// Agência do recebedor.
        /// </summary>
        public string FromBankBranch { get; set; }
        /// <summary>
        /// Conta do recebedor.
        /// </summary>
        public string FromBankAccount { get; set; }
        /// <summary>
        /// Dígito da conta do recebedor.
        /// </summary>
        public string FromBankAccountDigit { get; set; }
        /// <summary>
        /// Cpf/Cnpj do pagador.
        /// </summary>
        public string ToTaxNumber { get; set; }
        /// <summary>
        /// Titular do pagador.
        /// </summary>
        public string ToName { get; set; }
        /// <summary>
        /// Código do banco do pagador.
        /// </summary>
        public string ToBankCode { get; set; }
        /// <summary>
        /// ISPB do pagador.
        /// </summary>
        public string ToISPB { get; set; }
        /// <summary>
        /// Agência do pagador.
        /// </summary>
        public string ToBankBranch { get; set; }
        /// <summary>
        /// Conta do pagador.
        /// </summary>
        public string ToBankAccount { get; set; }
        /// <summary>
        /// Dígito da conta do pagador.
        /// </summary>
        public string ToBankAccountDigit { get; set; }
        /// <summary>
        /// Taxa.
        /// </summary>
        public decimal? RateValue { get; set; }
        /// <summary>
        /// URL do comprovante.
        /// </summary>
        public string ReceiptUrl { get; set; }
        /// <summary>
        /// Id de ponta a ponta da transação.
        /// </summary>
        public string EndToEndId { get; set; }
        /// <summary>
        /// Tags.
        /// </summary>
        public List<string> Tags { get; set; }
        /// <summary>
        /// Descrição do erro.
        /// </summary>
        public string ErrorDescription { get; set; }
        /// <summary>
        /// Código de erro.
        /// </summary>
        public string ErrorCode { get; set; }
        /// <summary>
        /// Id do boleto.
        /// </summary>
        public int PartnerId { get; set; }
        /// <summary>
        /// Numero do documento.
        /// </summary>
        public string DocumentNumber { get; set; }
        /// <summary>
        /// Código de ID.
        /// </summary>
        public string Identifier { get; set; }
        /// <summary>
        /// Número da entrada.
        /// </summary>
        public int? EntryId { get; set; }
        /// <summary>
        /// Status.
        /// </summary>
        public string Status { get; set; }
        /// <summary>
        /// Valor total.
        /// </summary>
        public decimal TotalValue { get; set; }
        /// <summary>
        /// Data de pagamento.
        /// </summary>
        public DateTime PaymentDate { get; set; }
        /// <summary>
        /// Multa e juros.
        /// </summary>
        public decimal? FineInterest { get; set; }
        /// <summary>
        /// Valor de desconto.
        /// </summary>
        public decimal? DiscountValue { get; set; }
        /// <summary>
        /// Valor de desconto 2.
        /// </summary>
        public decimal? DiscountValue2 { get; set; }
        /// <summary>
        /// Valor de desconto 3.
        /// </summary>
        public decimal? DiscountValue3 { get; set; }
        /// <summary>
        /// Data de desconto.
        /// </summary>
        public DateTime? DiscountDate { get; set; }
        /// <summary>
        /// Data de desconto 2.
        /// </summary>
        public DateTime? DiscountDate2 { get; set; }
        /// <summary>
        /// Data de desconto 3.
        /// </summary>
        public DateTime? DiscountDate3 { get; set; }
        /// <summary>
        /// Valor de descontos condicionais.
        /// </summary>
        public decimal? RebateValue { get; set; }
        /// <summary>
        /// IOF.
        /// </summary>
        public decimal? IofValue { get; set; }
        /// <summary>
        /// Valor pago.
        /// </summary>
        public decimal? PaidValue { get; set; }
        /// <summary>
        /// Outros valores.
        /// </summary>
        public decimal? OtherValues { get; set; }
        /// <summary>
        /// Data de crédito.
        /// </summary>
        public DateTime? CreditDate { get; set; }
        /// <summary>
        /// Data de ocorrência.
        /// </summary>
        public DateTime? OccurrenceDate { get; set; }
        /// <summary>
        /// URL.
        /// </summary>
        public string URL { get; set; }
        /// <summary>
        /// Código do banco.
        /// </summary>
        public string BankCode { get; set; }
        /// <summary>
        /// Agência.
        /// </summary>
        public string BankBranch { get; set; }
        /// <summary>
        /// Conta.
        /// </summary>
        public string BankAccount { get; set; }
        /// <summary>
        /// Dígito da conta.
        /// </summary>
        public string BankAccountDigit { get; set; }
        /// <summary>
        /// Código de retorno.
        /// </summary>
        public string ReturnCode { get; set; }
        /// <summary>
        /// Mensagem de retorno.
        /// </summary>
        public string ReturnMessage { get; set; }
        /// <summary>
        /// Protocolo de pagamento.
        /// </summary>
        public string PaymentProtocol { get; set; }
    }
    /// <summary>
    /// WebhookPixInRefund request.
    /// </summary>
    public class WebhookPixInRefund : WebhookRequest
    {
        /// <summary>
        /// Nome.
        /// </summary>
        public string FromName { get; set; }
        /// <summary>
        /// Documento do recebedor.
        /// </summary>
        public string FromTaxNumber { get; set; }
        /// <summary>
        /// Código do Banco.
        /// </summary>
        public string FromBankCode { get; set; }
        /// <summary>
        /// ISPB.
        /// </summary>
        public string FromISPB { get; set; }
        /// <summary>
        /// Agência.
        /// </summary>
        public string FromBankBranch { get; set; }
        /// <summary>
        /// Conta.
        /// </summary>
        public string FromBankAccount { get; set; }
        /// <summary>
        /// DV da conta.
        /// </summary>
        public string FromBankAccountDigit { get; set; }
        /// <summary>
        /// Nome.
        /// </summary>
        public string ToName { get; set; }
        /// <summary>
        /// Documento do usuario.
        /// </summary>
        public string ToTaxNumber { get; set; }
        /// <summary>
        /// Código do Banco.
        /// </summary>
        public string ToBankCode { get; set; }
        /// <summary>
        /// ISPB.
        /// </summary>
        public string ToISPB { get; set; }
        /// <summary>
        /// Agência.
        /// </summary>
        public string ToBankBranch { get; set; }
        /// <summary>
        /// Conta.
        /// </summary>
        public string ToBankAccount { get; set; }
        /// <summary>
        /// Dígito da conta.
        /// </summary>
        public string ToBankAccountDigit { get; set; }
        /// <summary>
        /// Data da devolução.
        /// </summary>
        public DateTime RefundDate { get; set; }
        /// <summary>
        /// Url do comprovante.
        /// </summary>
        public string ReceiptUrl { get; set; }
        /// <summary>
        /// ID de ponta a ponta.
        /// </summary>
        public string EndToEndId { get; set; }
        /// <summary>
        /// Tags.
        /// </summary>
        public string Tags { get; set; }
        /// <summary>
        /// EndToENdId da iniciação.
        /// </summary>
        public string InitiationEndToEndId { get; set; }
        /// <summary>
        /// Número do documento na iniciação.
        /// </summary>
        public string InitiationDocumentNumber { get; set; }
        /// <summary>
        /// Id do boleto.
        /// </summary>
        public int PartnerId { get; set; }
        /// <summary>
        /// Numero do documento.
        /// </summary>
        public string DocumentNumber { get; set; }
        /// <summary>
        /// Código de ID.
        /// </summary>
        public string Identifier { get; set; }
        /// <summary>
        /// Número da entrada.
        /// </summary>
        public int EntryId { get; set; }
        /// <summary>
        /// Status.
        /// </summary>
        public string Status { get; set; }
        /// <summary>
        /// Valor total.
        /// </summary>
        public decimal TotalValue { get; set; }
        /// <summary>
        /// Data de pagamento.
        /// </summary>
        public string PaymentDate { get; set; }
        /// <summary>
        /// Multa e juros.
        /// </summary>
        public string FineInterest { get; set; }
        /// <summary>
        /// Valor de desconto.
        /// </summary>
        public string DiscountValue { get; set; }
        /// <summary>
        /// IOF.
        /// </summary>
        public string IofValue { get; set; }
        /// <summary>
        /// Valor pago.
        /// </summary>
        public string PaidValue { get; set; }
        /// <summary>
        /// Outros valores.
        /// </summary>
        public string OtherValues { get; set; }
        /// <summary>
        /// Data de crédito.
        /// </summary>
        public string CreditDate { get; set; }
        /// <summary>
        /// Data de ocorrência.
        /// </summary>
        public string OccurrenceDate { get; set; }
        /// <summary>
        /// URL.
        /// </summary>
        public string URL { get; set; }
        /// <summary>
        /// Código do banco.
        /// </summary>
        public string BankCode { get; set; }
        /// <summary>
        /// Agência.
        /// </summary>
        public string BankBranch { get; set; }
        /// <summary>
        /// Conta.
        /// </summary>
        public string BankAccount { get; set; }
        /// <summary>
        /// Dígito da conta.
        /// </summary>
        public string BankAccountDigit { get; set; }
        /// <summary>
        /// Código de retorno.
        /// </summary>
        public string ReturnCode { get; set; }
        /// <summary>
        /// Mensagem de retorno.
        /// </summary>
        public string ReturnMessage { get; set; }
        /// <summary>
        /// Protocolo de pagamento.
        /// </summary>
        public string PaymentProtocol { get; set; }
    }
    /// <summary>
    /// WebhookPixOutRefund request.
    /// </summary>
    public class WebhookPixOutRefund : WebhookRequest
    {
        /// <summary>
        /// Pagador.
        /// </summary>
        public string FromName { get; set; }
        /// <summary>
        /// Documento do pagador.
        /// </summary>
        public string FromTaxNumber { get; set; }
        /// <summary>
        /// Código do Banco.
        /// </summary>
        public string FromBankCode { get; set; }
        /// <summary>
        /// Agência.
        /// </summary>
        public string FromBankBranch { get; set; }
        /// <summary>
        /// Conta.
        /// </summary>
        public string FromBankAccount { get; set; }
        /// <summary>
        /// Dígito da conta.
        /// </summary>
        public string FromBankAccountDigit { get; set; }
        /// <summary>
        /// ISPB.
        /// </summary>
        public string FromISPB { get; set; }
        /// <summary>
        /// Recebedor.
        /// </summary>
        public string ToName { get; set; }
        /// <summary>
        /// Documento do recebedor.
        /// </summary>
        public string ToTaxNumber { get; set; }
        /// <summary>
        /// Código do Banco do recebedor.
        /// </summary>
        public string ToBankCode { get; set; }
        /// <summary>
        /// Agência do recebedor.
        /// </summary>
        public string ToBankBranch { get; set; }
        /// <summary>
        /// Conta do recebedor.
        /// </summary>
        public string ToBankAccount { get; set; }
        /// <summary>
        /// Dígito da conta do recebedor.
        /// </summary>
        public string ToBankAccountDigit { get; set; }
        /// <summary>
        /// ISPB do recebedor.
        /// </summary>
        public string ToISPB { get; set; }
        /// <summary>
        /// EnToEndId do PIX out.
        /// </summary>
        public string InitiationEndToEndId { get; set; }
        /// <summary>
        /// Número do documento do pix out.
        /// </summary>
        public string InitiationDocumentNumber { get; set; }
        /// <summary>
        /// Data da devolução.
        /// </summary>
        public DateTime RefundDate { get; set; }
        /// <summary>
        /// Url do comprovante.
        /// </summary>
        public string ReceiptUrl { get; set; }
        /// <summary>
        /// ID de ponta a ponta.
        /// </summary>
        public string EndToEndId { get; set; }
        /// <summary>
        /// Tags.
        /// </summary>
        public string Tags { get; set; }
        /// <summary>
        /// Identficador do Pix out.
        /// </summary>
        public string PixOutIdentifier { get; set; }
        /// <summary>
        /// Id da devolução.
        /// </summary>
        public int PartnerId { get; set; }
        /// <summary>
        /// Número do documento.
        /// </summary>
        public string DocumentNumber { get; set; }
        /// <summary>
        /// Código de ID.
        /// </summary>
        public string Identifier { get; set; }
        /// <summary>
        /// Número da entrada.
        /// </summary>
        public string EntryId { get; set; }
        /// <summary>
        /// Status.
        /// </summary>
        public string Status { get; set; }
        /// <summary>
        /// Valor total.
        /// </summary>
        public decimal TotalValue { get; set; }
        /// <summary>
        /// Data de pagamento.
        /// </summary>
        public string PaymentDate { get; set; }
        /// <summary>
        /// Multa e juros.
        /// </summary>
        public string FineInterest { get; set; }
        /// <summary>
        /// Valor de desconto.
        /// </summary>
        public string DiscountValue { get; set; }
        /// <summary>
        /// IOF.
        /// </summary>
        public string IofValue { get; set; }
        /// <summary>
        /// Valor pago.
        /// </summary>
        public string PaidValue { get; set; }
        /// <summary>
        /// Outros valores.
        /// </summary>
        public string OtherValues { get; set; }
        /// <summary>
        /// Data de crédito.
        /// </summary>
        public string CreditDate { get; set; }
        /// <summary>
        /// Data de ocorrência.
        /// </summary>
        public string OccurrenceDate { get; set; }
        /// <summary>
        /// URL.
        /// </summary>
        public string URL { get; set; }
        /// <summary>
        /// Código do banco.
        /// </summary>
        public string BankCode { get; set; }
        /// <summary>
        /// Agência.
        /// </summary>
        public string BankBranch { get; set; }
        /// <summary>
        /// Conta.
        /// </summary>
        public string BankAccount { get; set; }
        /// <summary>
        /// Dígito da conta.
        /// </summary>
        public string BankAccountDigit { get; set; }
        /// <summary>
        /// Código de retorno.
        /// </summary>
        public string ReturnCode { get; set; }
        /// <summary>
        /// Mensagem de retorno.
        /// </summary>
        public string ReturnMessage { get; set; }
        /// <summary>
        /// Protocolo de pagamento.
        /// </summary>
        public string PaymentProtocol { get; set; }
    }
    /// <summary>
    /// WebhookPixIn request.
    /// </summary>
    public class WebhookPixIn : WebhookRequest
    {
        /// <summary>
        /// Nome do recebedor.
        /// </summary>
        public string FromName { get; set; }
        /// <summary>
        /// Cpf/Cnpj do recebedor.
        /// </summary>
        public string FromTaxNumber { get; set; }
        /// <summary>
        /// Código do Banco.
        /// </summary>
        public string FromBankNumber { get; set; }
        /// <summary>
        /// Agência.
        /// </summary>
        public string FromBankBranch { get; set; }
        /// <summary>
        /// Conta.
        /// </summary>
        public string FromBankAccount { get; set; }
        /// <summary>
        /// Dígito da conta.
        /// </summary>
        public string FromBankAccountDigit { get; set; }
        /// <summary>
        /// ISPB.
        /// </summary>
        public string FromISPB { get; set; }
        /// <summary>
        /// Nome do Cliente.
        /// </summary>
        public string ToName { get; set; }
        /// <summary>
        /// Cpf/Cnpj do Cliente.
        /// </summary>
        public string ToTaxNumber { get; set; }
        /// <summary>
        /// Código do banco do Cliente.
        /// </summary>
        public string ToBankNumber { get; set; }
        /// <summary>
        /// Agência do Cliente.
        /// </summary>
        public string ToBankBranch { get; set; }
        /// <summary>
        /// Conta do Cliente.
        /// </summary>
        public string ToBankAccount { get; set; }
        /// <summary>
        /// Dígito da conta do cliente.
        /// </summary>
        public string ToBankAccountDigit { get; set; }
        /// <summary>
        /// ISPB do Cliente.
        /// </summary>
        public string ToISPB { get; set; }
        /// <summary>
        /// Mensagem para o cliente.
        /// </summary>
        public string CustomerMessage { get; set; }
        /// <summary>
        /// Valor.
        /// </summary>
        public decimal Value { get; set; }
        /// <summary>
        /// Data da Transferência.
        /// </summary>
        public DateTime TransferDate { get; set; }
        /// <summary>
        /// Url do comprovante.
        /// </summary>
        public string ReceiptUrl { get; set; }
        /// <summary>
        /// Id de ponta a ponta.
        /// </summary>
        public string EndToEndId { get; set; }
        /// <summary>
        /// Infos do QRCode.
        /// </summary>
        public WebhookQrCodeInfos QRCodeInfos { get; set; }
        /// <summary>
        /// Tipo de iniciação.
        /// </summary>
        public string InitiationType { get; set; }
        /// <summary>
        /// Tags.
        /// </summary>
        public List<string> Tags { get; set; }
        /// <summary>
        /// SPB de origem.
        /// </summary>
        public string FromSPB { get; set; }
        /// <summary>
        /// SPB de destino.
        /// </summary>
        public string ToSPB { get; set; }
        /// <summary>
        /// ReceiverPixKey.
        /// </summary>
        public string ReceiverPixKey { get; set; }
        /// <summary>
        /// Id do boleto.
        /// </summary>
        public int PartnerId { get; set; }
        /// <summary>
        /// Numero do documento.
        /// </summary>
        public string DocumentNumber { get; set; }
        /// <summary>
        /// Código de ID.
        /// </summary>
        public string Identifier { get; set; }
        /// <summary>
        /// Número da entrada.
        /// </summary>
        public string EntryId { get; set; }
        /// <summary>
        /// Status.
        /// </summary>
        public string Status { get; set; }
        /// <summary>
        /// Valor total.
        /// </summary>
        public decimal TotalValue { get; set; }
        /// <summary>
        /// Data de pagamento.
        /// </summary>
        public DateTime? PaymentDate { get; set; }
        /// <summary>
        /// Multa e juros.
        /// </summary>
        public decimal? FineInterest { get; set; }
        /// <summary>
        /// Valor de desconto.
        /// </summary>
        public decimal? DiscountValue { get; set; }
        /// <summary>
        /// Valor de desconto 2.
        /// </summary>
        public decimal? DiscountValue2 { get; set; }
        /// <summary>
        /// Valor de desconto 3.
        /// </summary>
        public decimal? DiscountValue3 { get; set; }
        /// <summary>
        /// Data de desconto.
        /// </summary>
        public DateTime? DiscountDate { get; set; }
        /// <summary>
        /// Data de desconto 2.
        /// </summary>
        public DateTime? DiscountDate2 { get; set; }
        /// <summary>
        /// Data de desconto 3.
        /// </summary>
        public DateTime? DiscountDate3 { get; set; }
        /// <summary>
        /// Valor de descontos condicionais.
        /// </summary>
        public decimal? RebateValue { get; set; }
        /// <summary>
        /// IOF.
        /// </summary>
        public decimal? IofValue { get; set; }
        /// <summary>
        /// Valor pago.
        /// </summary>
        public decimal? PaidValue { get; set; }
        /// <summary>
        /// Outros valores.
        /// </summary>
        public decimal? OtherValues { get; set; }
        /// <summary>
        /// Data de crédito.
        /// </summary>
        public DateTime? CreditDate { get; set; }
        /// <summary>
        /// Data de ocorrência.
        /// </summary>
        public DateTime? OccurrenceDate { get; set; }
        /// <summary>
        /// URL.
        /// </summary>
        public string URL { get; set; }
        /// <summary>
        /// Código do banco.
        /// </summary>
        public string BankCode { get; set; }
        /// <summary>
        /// Agência.
        /// </summary>
        public string BankBranch { get; set; }
        /// <summary>
        /// Conta.
        /// </summary>
        public string BankAccount { get; set; }
        /// <summary>
        /// Dígito da conta.
        /// </summary>
        public string BankAccountDigit { get; set; }
        /// <summary>
        /// Código de retorno.
        /// </summary>
        public string ReturnCode { get; set; }
        /// <summary>
        /// Mensagem de retorno.
        /// </summary>
        public string ReturnMessage { get; set; }
        /// <summary>
        /// Protocolo de pagamento.
        /// </summary>
        public string PaymentProtocol { get; set; }
    }
    /// <summary>
    /// WebhookQrCodeInfos request.
    /// </summary>
    public class WebhookQrCodeInfos
    {
        /// <summary>
        /// Cpf/Cnpj do recebedor.
        /// </summary>
        public string DocumentNumber { get; set; }
        /// <summary>
        /// Tipo.
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// Id da conciliação.
        /// </summary>
        public string ConciliationId { get; set; }
        /// <summary>
        /// Id da transação.
        /// </summary>
        public string Identifier { get; set; }
        /// <summary>
        /// Dados do pagador.
        /// </summary>
        public Payer Payer { get; set; }
    }
}
