using System;
using System.Collections.Generic;

namespace RalsaZo.Interfaces.Fiscal
{
    /// <summary>
    /// Interface do recibo, representado no banco pela tabela "InvoiceCore.Invoice".
    /// </summary>
    public interface IInvoice
    {
        //Dados
        Guid UniqueID { get; }
        /// <summary>
        /// Null until a number is assigned.
        /// </summary>
        long? InvoiceNumber { get; }//InvoiceNumber da nota da nota
        string InvoiceSerie { get; }//Serie da nota
        /// <summary>
        /// These dates are null until the matching event happens: the invoice is issued, cancelled
        /// or corrected.
        /// </summary>
        DateTime? IssueDate { get; }//Data da emissão da nota
        DateTime? InputOutputDate { get; }//Data da entrada da nota
        DateTime? CancelDate { get; }//Data em que foi cancelada a nota
        DateTime? CorrectionDate { get; }//Data em que foi corrigido a nota
        string Correction { get; }//Texto da carta de correção
        /// <summary>
        /// Only 1 (portrait) and 2 (landscape) are defined.
        /// </summary>
        int PrintOrientationID { get; }//Orientação para o layout de impressão do DANFE. 1 = Retrato; 2 = Paisagem
        /// <summary>
        /// Only 1, 2 and 3 are defined.
        /// </summary>
        int CompanyCrt { get; }//Código enumerador de tipos de empresas. 1 = Simples Nacional; 2 = Simples Nacional excesso sublimite da receita bruta; 3 = Outros
        /// <summary>
        /// Money values are doubles, so sums can carry binary rounding error. Round before
        /// comparing totals.
        /// </summary>
        double Total { get; }//Preço total da nota
        double ProductTotal { get; }//Preço total dos itens da nota (se existir)
        double ServiceTotal { get; }//Preço total dos serviços da nota (se existir)
        double Discount { get; }//Valor a ser descontado da nota
        double Shipping { get; }//Valor do frete
        double GeneralTaxes { get; }//Valor de outros impostos (se aplicável)
        double Insurance { get; }//Valor do seguro
        double Deduction { get; }//Valor da dedução
        double FederalTax { get; }//Valor da taxa federal
        double ImportTax { get; }//Valor da taxa da importação
        double StateTax { get; }//Valor da taxa estadual
        double MunicipalTax { get; }//Valor da taxa municipal
        string DeliveryCnpjCpf { get; }//CPF/CNPJ de onde é efetuada a entrega
        /// <summary>
        /// Plain ints carry enumerated codes. Only the values listed in these comments are defined.
        /// </summary>
        int OriginKey { get; }//Código enumerador de origem. 1 = Venda; 2 = Devolução de venda; 3 = Devolução de compra
        int OperationTypeID { get; }//Código enumerador do tipo de operação. 1 = Mercadoria comum; 2 = Mercadoria para industrialização e futura comercialização; 3 = Mercadoria para industrialização e não comercialização; 4 = Serviço
        int? IcmsContributorTypeID { get; }//Código enumerador do tipo de local de contribuição do ICMS. 1 = Atacado; 2 = Outros
        /// <summary>
        /// An int flag limited to 0 or 1, not a bool.
        /// </summary>
        int IsConsumer { get; }//Código enumerador se a venda é para ser consumida pelo consumidor. 0 = Não; 1 = Sim
        int? InvoiceConsumerPresenceCode { get; }//Código em que a nota foi consumida pelo consumidor na presença do mesmo ou não. 0 = Outros; 1 = Presencial; 2 = Internet; 3 = Teleatendimento; 4 = Entrega a domicilio; 5 = Pessoa não presencial, outros
        /// <summary>
        /// Only set when the invoice refers back to another invoice.
        /// </summary>
        string ReturnAccessKey { get; }//Chave de acesso à nota(se aplicável)
        /// <summary>
        /// The code is held as a string even though its values are numeric.
        /// </summary>
        string TargetIssueCode { get; }//Código enumerador de quem gerou o XML. 1 = Normal; 2 = Complemento; 3 = Ajuste; 4 = Devolução/Retorno
        string IbptSource { get; }//Fonte do IBPT
        int CompanyActivityCodeID { get; }
        IPerson Person { get; }//Cliente da nota ao qual será emitida ela
        IAddress BillingAddress { get; }//Endereço de cobrança da nota
        IAddress PickupAddress { get; }//Endereço onde irá ser retirado o produto
        IAddress DeliveryAddress { get; }//Endereço de onde o produto será entregue
        ICarrier InvoiceCarrier { get; }//Transportador da nota, responsável por transportar ela até o cliente
        ICompany Company { get; }//Empresa emitindo para o cliente a nota fiscal
        string TransactionNature { get; }//Natureza da transação
        /// <summary>
        /// Lists may be empty. Payments and duplicates are separate: payments record what was paid,
        /// duplicates schedule charges against the total.
        /// </summary>
        List<IInvoiceItem> Items { get; }//Lista de itens da nota
        List<IInvoicePayment> Payments { get; }//Lista de pagamentos realizados nesse recibo
        List<IInvoiceDuplicate> Duplicates { get; }//Lista de duplicatas referente ao valor total da nota

        //Resultados dos retornos da SEFAZ
        string QRCodeTokenID { get; }//ID do token do QRCode (NFC-e)
        /// <summary>
        /// The token ID and CSC are used when building the NFC-e QR code.
        /// </summary>
        string QRCodeTokenCsc { get; }//CSC do QRCode (NFC-e)
        string QRCode { get; }//QR Code da NFCe
        string Danfe { get; }//DANFE
        string Protocol { get; }//Protocolo de emissão da nota fiscal na SEFAZ
        string ProtocolCancel { get; }//Protocolo de cancelamento da nota fiscal na SEFAZ
        string XmlUrl { get; }//URL do xml da nota

        //Resultados dos retornos do SAT
        string AdditionalInformation { get; }//Informações adicionais que serão escritas na nota fiscal, caso seja de SAT
                                             //Contingencia 
        DateTime? ContingencyDate { get; }//Data da contingência
        string ContingencyReason { get; }//Motivo da contingência

        /// <summary>
        /// When true, the times from InputOutputDate and IssueDate replace the default times.
        /// </summary>
        bool UseInputOutputHour { get; }//Define se os horarios devem ser sobrepostos pelo InputOutputDate e IssueDate
    }
}
