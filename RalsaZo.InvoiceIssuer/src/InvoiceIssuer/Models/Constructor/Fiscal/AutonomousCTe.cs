using RalsaZo.InvoiceIssuer.Models.Constructor.Base;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal;
using RalsaZo.InvoiceIssuer.Models.Fiscal;
using RalsaZo.InvoiceIssuer.Utility.Tools;
using RalsaZo.Library;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RalsaZo.InvoiceIssuer.Models.Constructor.Fiscal
{
    /// <summary>
    /// Constructora da nota autonoma
    /// </summary>
    public class AutonomousCTe : BaseAutonomous
    {
        #region Propriedades

        /// <summary>
        /// Obtém ou define o Código do Ambiente
        /// </summary>
        public int EnvironmentID { get; private set; }

        /// <summary>
        /// Obtém ou define o Sincronização
        /// </summary>
        public int IsSyncEmission { get; set; }

        /// <summary>
        /// Obtém ou define o Código da UF
        /// </summary>
        public int StateUFCode { get; private set; }

        /// <summary>
        /// Obtém ou define o Modelo
        /// </summary>
        public string Model { get; private set; }

        /// <summary>
        /// Obtém ou define data emissão formatada
        /// </summary>
        public string IssueDateFormatted { get; private set; }

        /// <summary>
        /// Obtém ou define Data de emissão do Evento
        /// </summary>
        public string IssueDateEvent { get; private set; }

        /// <summary>
        /// Obtém ou define Data do emissão no formato aceitável para exibir na DANFE
        /// </summary>
        public string IssueDateReadable { get; set; }

        /// <summary>
        /// Obtém ou define o horário da emissão no formato aceitável para exibir na DANFE
        /// </summary>
        public string IssueHourReadable { get; set; }

        /// <summary>
        /// Obtém ou define a data de entrada/saída formatada
        /// </summary>
        public string InputOutputDateFormatted { get; private set; }

        /// <summary>
        /// Obtém ou define a data de entrada/saída no formato aceitável para exibir na DANFE
        /// </summary>
        public string InputOutputDateReadable { get; set; }

        /// <summary>
        /// Obtém ou define o da entrada/saída no formato aceitável para exibir na DANFE
        /// </summary>
        public string InputOutputTimeReadable { get; set; }

        /// <summary>
        /// Obtém ou define o ID do modelo de impressão (1-Retrato 2-Paisagem)
        /// </summary>
        public int PrintTypeID { get; private set; }

        /// <summary>
        /// Obtém ou define o código de controle
        /// </summary>
        public int DigitID { get; private set; }

        /// <summary>
        /// Obtém ou define o código do Tipo de Emissão
        /// </summary>
        public int EmissionTypeID { get; private set; }

        /// <summary>
        /// Obtém ou define o código do Tipo de NF
        /// </summary>
        public int OperationType { get; private set; }

        /// <summary>
        /// Obtém ou define o Nome da Tipo de NF
        /// </summary>
        public string OperationTypeName { get; private set; }

        /// <summary>
        /// Obtém ou define o Nome da natereza de transação
        /// </summary>
        public string TransactionNatureName { get; private set; }

        /// <summary>
        /// Obtém ou define o CFOP padrão
        /// </summary>
        public string DefaultCfopCode { get; private set; }

        /// <summary>
        /// Obtém ou define o codigo DANFE
        /// </summary>
        public string Danfe { get; private set; }

        /// <summary>
        /// Obtém ou define o Codigo de barras da DANFE
        /// </summary>
        public string DanfeBarcode {
            get { return RalsaZo.InvoiceIssuer.Utility.Tools.StringTools.GetBase64Barcode(this.Danfe); }
        }

        /// <summary>
        /// Obtém ou define o codigo DANFE formatado
        /// </summary>
        public string DanfeFormatted { get; private set; }

        /// <summary>
        /// Obtém ou define a URL para acesso ao QRCode
        /// </summary>
        public string urlQRCodeForm { get; private set; }

        /// <summary>
        /// Obtém ou define o Número de Serie
        /// </summary>
        public string InvoiceSerie { get; set; }

        /// <summary>
        /// Obtém ou define o Número da NF
        /// </summary>
        public string InvoiceNumber { get; set; }

        /// <summary>
        /// Obtém ou define a Chave da NF
        /// </summary>
        public string InvoiceKey { get; private set; }

        /// <summary>
        /// Obtém ou define a Chave da NF referenciada
        /// </summary>
        public string RefererDanfe { get; private set; }

        /// <summary>
        /// Obtém ou define a referencia da Chave de NF com formato amigável
        /// </summary>
        public string RefererDanfeFormatted { get; private set; }

        /// <summary>
        /// Obtém ou define o número da etiqueta da carga
        /// </summary>
        public string RefererMailingNumber { get; private set; }

        /// <summary>
        /// Obtém ou define o numero de pedido da carga
        /// </summary>
        public string RefererOrderNumber { get; private set; }

        /// <summary>
        /// Obtém ou define o peso dos itens do invoice de referência
        /// </summary>
        public string RefererTotalWeight { get; private set; }

        /// <summary>
        /// Obtém ou define o PIN do Suframa
        /// </summary>
        public string RefererPINSuframa { get; private set; }

        /// <summary>
        /// Obtém ou define a data prevista de entrega da carga
        /// </summary>
        public string RefererExpectedDeliveryDate { get; private set; }

        /// <summary>
        /// Obtém ou define o Modelo da nota referenciada
        /// </summary>
        public string RefererMod { get; private set; }

        /// <summary>
        /// Obtém ou define o Número de Série da nota referenciada
        /// </summary>
        public string RefererSerie { get; private set; }

        /// <summary>
        /// Obtém ou define o Número da nota referenciada
        /// </summary>
        public string RefererNumber { get; private set; }

        /// <summary>
        /// Obtém ou define o Emissão da nota referenciada
        /// </summary>
        public string RefererEmissionDate { get; private set; }

        /// <summary>
        /// Obtém ou define a BC do ICMS
        /// </summary>
        public double RefererBC { get; private set; }

        /// <summary>
        /// Obtém ou define a Valor Total de ICMS
        /// </summary>
        public double RefererICMS { get; private set; }

        /// <summary>
        /// Obtém ou define o BC do ICMS ST
        /// </summary>
        public double RefererBCST { get; private set; }

        /// <summary>
        /// Obtém ou define a Valor Total de ICMS ST
        /// </summary>
        public double RefererST { get; private set; }

        /// <summary>
        /// Obtém ou define a Valor Total dos Produtos
        /// </summary>
        public double RefererProductValue { get; private set; }

        /// <summary>
        /// Obtém ou define a Valor Total da Nota
        /// </summary>
        public double RefererInvoiceValue { get; private set; }

        /// <summary>
        /// Obtém ou define a Valor Total da CFOP
        /// </summary>
        public string RefererCFOP { get; private set; }

        /// <summary>
        /// Obtém ou define formatado de agregar chave da NF e nota para DANFE
        /// </summary>
        public string RefererDocumentFormatted { get; private set; }

        /// <summary>
        /// Obtém ou define tipo do Documento Referenciado
        /// </summary>
        public string RefInvoiceTypeID { get; private set; }

        /// <summary>
        /// Obtém ou define a lista de Outros documentos
        /// </summary>
        public List<object> InformationOthersDocs { get; private set; }

        /// <summary>
        /// Obtém ou define a lista de notas fiscais
        /// </summary>
        public List<object> InformationNFs { get; private set; }

        /// <summary>
        /// Obtém ou define a lista de notas fiscais eletronicas
        /// </summary>
        public List<object> InformationNFEs { get; set; }

        /// <summary>
        /// Obtém ou define o CPF/CNPJ do Transportador
        /// </summary>
        public string TransportCnpjCpf { get; private set; }

        /// <summary>
        /// Obtém ou define o CPF/CNPJ do Transportador Formatado
        /// </summary>
        public string TransportCnpjCpfFormatted { get; private set; }

        /// <summary>
        /// Obtém ou define o Nome do Transportador
        /// </summary>
        public string TransportName { get; private set; }

        /// <summary>
        /// Obtém ou define o Regime de Tributação exigido (1-Simples Nacional ou 3-Regime Normal)
        /// </summary>
        public string TransportCRT { get; private set; }

        /// <summary>
        /// Obtém ou define a inscrição Estadual do Transportador
        /// </summary>
        public string TransportIE { get; private set; }

        /// <summary>
        /// Obtém ou define a inscrIção Estadual do Transportador
        /// </summary>
        public string TransportIEST { get; private set; }

        /// <summary>
        /// Obtém ou define o endereço de rua da emitente
        /// </summary>
        public string TransportStreetAddress { get; private set; }

        /// <summary>
        /// Obtém ou define o número do endereço
        /// </summary>
        public string TransportNumberAddress { get; private set; }

        /// <summary>
        /// Obtém ou define o complemento de Endereco
        /// </summary>
        public string TransportComplementAddress { get; private set; }

        /// <summary>
        /// Obtém ou define o bairro da emitente
        /// </summary>
        public string TransportQuarter { get; private set; }

        /// <summary>
        /// Obtém ou define a cidade
        /// </summary>
        public string TransportCity { get; private set; }

        /// <summary>
        /// Obtém ou define o Código do IBGE da Cidade
        /// </summary>
        public string TransportCityIbgeCode { get; private set; }

        /// <summary>
        /// Obtém ou define o CEP de entrega
        /// </summary>
        public string TransportZipCode { get; private set; }

        /// <summary>
        /// Obtém ou define a Sigla da UF
        /// </summary>
        public string TransportStateUF { get; private set; }

        /// <summary>
        /// Obtém ou define o Código do País
        /// </summary>
        public string TransportCountryBacenCode { get; private set; }

        /// <summary>
        /// Obtém ou define o RNTRC da Empresa
        /// </summary>
        public string roadANTTCode { get; private set; }

        /// <summary>
        /// Obtém ou define os Pedidos coletados na retirada da mercadoria
        /// </summary>
        public List<object> CollectionOrderList { get; private set; }

        /// <summary>
        /// Obtém ou define as informações de manuseio exigidas para o tráfego aéreo da carga
        /// </summary>
        public List<object> HandlingInformationList { get; private set; }

        /// <summary>
        /// Obtém ou define os itens formatados que representam detalhes de risco perigoso
        /// </summary>
        public List<object> DangerousItemList { get; private set; }

        /// <summary>
        /// Obtém ou define as ferrovias más envolvidas
        /// </summary>
        public List<object> RailwayInvolvedList { get; private set; }

        /// <summary>
        /// Obtém ou define as balsas envolvidas
        /// </summary>
        public List<object> FerryList { get; private set; }

        /// <summary>
        /// Obtém ou define as especificações de detalhes dos containers da carga
        /// </summary>
        public List<object> ContainerDetails { get; private set; }

        /// <summary>
        /// Obtém ou define os prazos previstos de entrega no formato do schema
        /// </summary>
        public string ExpectedDeliveryDate { get; set; }

        /// <summary>
        /// Obtém ou define a classe da carga
        /// </summary>
        public string FareClass { get; set; }

        /// <summary>
        /// Obtém ou define a classe da carga em formato amigável
        /// </summary>
        public string FareClassName { get; set; }

        /// <summary>
        /// Obtém ou define o valor da tarifa
        /// </summary>
        public string FareValue { get; set; }

        /// <summary>
        /// Obtém ou define o número HAWB
        /// </summary>
        public string DraftNumber { get; set; }

        /// <summary>
        /// Obtém ou define o número do voo
        /// </summary>
        public string OperationNumber { get; set; }

        /// <summary>
        /// Obtém ou define a informação de manuseio
        /// </summary>
        public string HandlingInformation { get; set; }

        /// <summary>
        /// Obtém ou define o valor da tarifa
        /// </summary>
        public string FareCode { get; set; }

        /// <summary>
        /// Obtém ou define o número de risco
        /// </summary>
        public string ONUNumber { get; set; }

        /// <summary>
        /// Obtém ou define o número do volume do risco
        /// </summary>
        public string DangerousArticlesVolNumber { get; set; }

        /// <summary>
        /// Obtém ou define a quantidade do volume do risco
        /// </summary>
        public string DangerousArticlesQuantity { get; set; }

        /// <summary>
        /// Obtém ou define a unidade da medida, podendo ter 4 valores GRAMAS, KILOGRAMAS, METROS E LITROS
        /// </summary>
        public string MeasurementUnit { get; set; }

        /// <summary>
        /// Obtém ou define as dimensões da carga
        /// </summary>
        public string LoadDimension { get; set; }

        /// <summary>
        /// Obtém ou define o tipo do tráfego
        /// </summary>
        public string TrafficType { get; set; }

        /// <summary>
        /// Obtém ou define o tipo do tráfego para ser exibida
        /// </summary>
        public string TrafficTypeName { get; set; }

        /// <summary>
        /// Obtém ou define a responsável pela cobrança
        /// </summary>
        public string BillingResponsible { get; set; }

        /// <summary>
        /// Obtém ou define a responsável pela cobrança
        /// </summary>
        public string BillingResponsibleName { get; set; }

        /// <summary>
        /// Obtém ou define a emissora ferroviária
        /// </summary>
        public string IssuerRailway { get; set; }

        /// <summary>
        /// Obtém ou define a emissora ferroviária em formato amigável
        /// </summary>
        public string IssuerRailwayName { get; set; }

        /// <summary>
        /// Obtém ou define a tarifa do tráfego mútuo
        /// </summary>
        public string MutualTrafficFreightValue { get; set; }

        /// <summary>
        /// Obtém ou define o QRCode de origem do CTe
        /// </summary>
        public string DanfeCTeOrigin { get; set; }

        /// <summary>
        /// Obtém ou define o endereço da ferrovia
        /// </summary>
        public string RailwayInvolvedStreet { get; set; }

        /// <summary>
        /// Obtém ou define o número endereço da ferrovia
        /// </summary>
        public string RailwayInvolvedNumber { get; set; }

        /// <summary>
        /// Obtém ou define o complemento de endereço da ferrovia
        /// </summary>
        public string RailwayInvolvedComplement { get; set; }

        /// <summary>
        /// Obtém ou define o Bairro da ferrovia
        /// </summary>
        public string RailwayInvolvedQuarter { get; set; }

        /// <summary>
        /// Obtém ou define a cidade da ferrovia
        /// </summary>
        public string RailwayInvolvedCity { get; set; }

        /// <summary>
        /// Obtém ou define o código do IBGE da cidade da ferrovia
        /// </summary>
        public string RailwayInvolvedCityIbgeCode { get; set; }

        /// <summary>
        /// Obtém ou define o CEP endereço da ferrovia
        /// </summary>
        public string RailwayInvolvedZipcode { get; set; }

        /// <summary>
        /// Obtém ou define o UF do endereço da ferrovia
        /// </summary>
        public string RailwayInvolvedUF { get; set; }

        /// <summary>
        /// Obtém ou define o fluxo da ferrovia
        /// </summary>
        public string RailwayFlow { get; set; }

        /// <summary>
        /// Obtém ou define o valor da parcela AFRMM para carga de contêiner e carga conteinerizada
        /// </summary>
        public string InstallmentAFRMM { get; set; }

        /// <summary>
        /// Obtém ou define os adicionais  frete
        /// </summary>
        public string AdditionalShipping { get; set; }

        /// <summary>
        /// Obtém ou define a identificação da embarcação
        /// </summary>
        public string ShipIdentification { get; set; }

        /// <summary>
        /// Obtém ou define viagem da balsa
        /// </summary>
        public string TripNumber { get; set; }

        /// <summary>
        /// Obtém ou define o sentido da viagem da balsa
        /// </summary>
        public string TripDirectionID { get; set; }

        /// <summary>
        /// Obtém ou define o sentido da viagem na circulação da embarcação
        /// </summary>
        public string ShipIrin { get; set; }

        /// <summary>
        /// Obtém ou define o número do certificado do operador 
        /// </summary>
        public string OperatorCertificateNumber { get; set; }

        /// <summary>
        /// Obtém ou define o indicador de negociação
        /// </summary>
        public string TradableIndicator { get; set; }

        /// <summary>
        /// Obtém ou define o nome da seguradora da carga
        /// </summary>
        public string InsurerName { get; set; }

        /// <summary>
        /// Obtém ou define o CNPJ da seguradora da carga
        /// </summary>
        public string InsurerCNPJ { get; set; }

        /// <summary>
        /// Obtém ou define o número da apólice de seguro da carga para a empresa, na modalidade RCTrc
        /// </summary>
        public string PolicyNumber { get; set; }

        /// <summary>
        /// Obtém ou define o número de registro na Susep utilizado como identificação da apólice de seguros
        /// </summary>
        public string RegistrationNumber { get; set; }

        /// <summary>
        /// Obtém ou define a propriedade que informa se há dados de seguro
        /// </summary>
        public string hasInsurerInformation { get; set; }

        /// <summary>
        /// Obtém ou define o valor enviado em lote de documentos do transporte aéreo 
        /// </summary>
        public string ModalValue { get; set; }

        /// <summary>
        /// Obtém ou define a chave de acesso do CTRMc
        /// </summary>
        public string MultimodalAccessKey { get; set; }

        /// <summary>
        /// Obtém ou define a chave de acesso do CTe de substituição
        /// </summary>
        public string SubstitutionAccessKey { get; set; }

        /// <summary>
        /// Obtém ou define a chave de acesso do CTe complementadfa
        /// </summary>
        public string ComplementaryAccessKey { get; set; }

        /// <summary>
        /// Obtém ou define o tipo de serviço
        /// </summary>
        public string ServiceType { get; set; }

        /// <summary>
        /// Obtém ou define o tipo de serviço que é exibido
        /// </summary>
        public string ServiceTypeName { get; set; }

        /// <summary>
        /// Obtém ou define o consignatário CNPJ/CPF conforme CTRC-Mc conforme tipo da retorno
        /// </summary>
        public string ConsignorCPFCNPJ { get; set; }

        /// <summary>
        /// Obtém ou define o consignatário CNPJ conforme CTRC-Mc conforme tipo da retorno
        /// </summary>
        public string ConsignorCNPJ { get; set; }

        /// <summary>
        /// Obtém ou define o consignatário CPF conforme CTRC-Mc conforme tipo da retorno
        /// </summary>
        public string ConsignorCPF { get; set; }

        /// <summary>
        /// Obtém ou define a inscrIção Estadual do Consignatário conforme CTRC-Mc
        /// </summary>
        public string ConsignorIE { get; set; }

        /// <summary>
        /// Obtém ou define o nome do Consignatário conforme CTRC-Mc
        /// </summary>
        public string ConsignorOfficialName { get; set; }

        /// <summary>
        /// Obtém ou define o telefone do Consignatário conforme CTRC-Mc
        /// </summary>
        public string ConsignorPhone { get; set; }

        /// <summary>
        /// Obtém ou define o endereço de rua do Consignatário conforme CTRC-Mc
        /// </summary>
        public string ConsignorStreet { get; set; }

        /// <summary>
        /// Obtém ou define o número do endereço do Consignatário conforme CTRC-Mc
        /// </summary>
        public string ConsignorNumber { get; set; }

        /// <summary>
        /// Obtém ou define o complemento de endereço do Consignatário conforme CTRC-Mc
        /// </summary>
        public string ConsignorComplement { get; set; }

        /// <summary>
        /// Obtém ou define o Bairro do endereço de rua do Consignatário conforme CTRC-Mc
        /// </summary>
        public string ConsignorNeighbor { get; set; }

        /// <summary>
        /// Obtém ou define a cidade do endereço de rua do Consignatário conforme CTRC-Mc
        /// </summary>
        public string ConsignorCity { get; set; }

        /// <summary>
        /// Obtém ou define o código do IBGE da cidade do endereço de rua do Consignatário conforme CTRC-Mc
        /// </summary>
        public string ConsignorCityIbgeCode { get; set; }

        /// <summary>
        /// Obtém ou define o CEP endereço de rua do Consignatário conforme CTRC-Mc
        /// </summary>
        public string ConsignorZipcode { get; set; }

        /// <summary>
        /// Obtém ou define o UF do endereço de rua do Consignatário conforme CTRC-Mc
        /// </summary>
        public string ConsignorUF { get; set; }

        /// <summary>
        /// Obtém ou define o País do Consignatário conforme CTRC-Mc
        /// </summary>
        public string ConsignorCountry { get; set; }

        /// <summary>
        /// Obtém ou define o código do IBGE do Consignatário conforme CTRC-Mc
        /// </summary>
        public string ConsignorCountryIbgeCode { get; set; }

        /// <summary>
        /// Obtém ou define o e-mail do Consignatário conforme CTRC-Mc
        /// </summary>
        public string ConsignorEmail { get; set; }

        /// <summary>
        /// Obtém ou define a propriedade se o Consignatário é contribuinte do ICMS 0=Destinatário Contribuinte 1=Destinatário Não Contribuinte 2=Destinatário Isento
        /// </summary>
        public int ConsignorIcmsType { get; private set; }

        /// <summary>
        /// Obtém ou define o ICMS do Consignatário
        /// </summary>
        public string ConsignorIcms { get; private set; }

        /// <summary>
        /// Obtém ou define o CNPJ da Emitente
        /// </summary>
        public string CompanyCnpj { get; private set; }

        /// <summary>
        /// Obtém ou define o CNPJ da Emitente formatado
        /// </summary>
        public string CompanyCnpjFormatted { get; set; }

        /// <summary>
        /// Obtém ou define o nome da Emitente
        /// </summary>
        public string CompanyName { get; private set; }

        /// <summary>
        /// Obtém ou define o endereço de rua da Emitente
        /// </summary>
        public string CompanyStreetAddress { get; private set; }

        /// <summary>
        /// Obtém ou define o número do endereço da Emitente
        /// </summary>
        public string CompanyNumberAddress { get; private set; }

        /// <summary>
        /// Obtém ou define o complemento de endereço da Emitente
        /// </summary>
        public string CompanyComplementAddress { get; private set; }

        /// <summary>
        /// Obtém ou define o Bairro do endereço de rua da Emitente
        /// </summary>
        public string CompanyQuarter { get; private set; }

        /// <summary>
        /// Obtém ou define o código do IBGE da cidade do endereço de rua da Emitente
        /// </summary>
        public string CompanyCityIbgeCode { get; private set; }

        /// <summary>
        /// Obtém ou define a cidade do endereço de rua da Emitente
        /// </summary>
        public string CompanyCity { get; private set; }

        /// <summary>
        /// Obtém ou define o UF do endereço de rua da Emitente
        /// </summary>
        public string CompanyStateUF { get; private set; }

        /// <summary>
        /// Obtém ou define o CEP endereço de rua da Emitente
        /// </summary>
        public string CompanyZipCode { get; private set; }

        /// <summary>
        /// Obtém ou define o Código do País
        /// </summary>
        public string CompanyCountryBacenCode { get; private set; }

        /// <summary>
        /// Obtém ou define o telefone da Emitente
        /// </summary>
        public string CompanyPhone { get; private set; }

        /// <summary>
        /// Obtém ou define o e-mail da Emitente
        /// </summary>
        public string CompanyEmail { get; private set; }

        /// <summary>
        /// Obtém ou define a inscrIção Estadual da Emitente
        /// </summary>
        public string CompanyIE { get; private set; }

        /// <summary>
        /// Obtém ou define a URL do arquivo de imagem da logo da Emitente
        /// </summary>
        public string urlCompanyLogo { get; private set; }

        /// <summary>
        /// Obtém ou define o CNPJ/CPF do Recebedor
        /// </summary>
        public string RecipientCnpjCpf { get; private set; }

        /// <summary>
        /// Obtém ou define o CNPJ/CPF do Recebedor formatado
        /// </summary>
        public string RecipientCnpjCpfFormatted { get; private set; }

        /// <summary>
        /// Obtém ou define o Nome do Recebedor
        /// </summary>
        public string RecipientName { get; private set; }

        /// <summary>
        /// Obtém ou define o Endereço de rua do Recebedor
        /// </summary>
        public string RecipientStreetAddress { get; private set; }

        /// <summary>
        /// Obtém ou define o número do endereço do Recebedor
        /// </summary>
        public string RecipientNumberAddress { get; private set; }

        /// <summary>
        /// Obtém ou define o complemento de endereço do Recebedor
        /// </summary>
        public string RecipientComplementAddress { get; private set; }

        /// <summary>
        /// Obtém ou define o bairro de entrega do Recebedor
        /// </summary>
        public string RecipientQuarter { get; private set; }

        /// <summary>
        /// Obtém ou define o Código do IBGE da Cidade do Recebedor
        /// </summary>
        public string RecipientCityIbgeCode { get; private set; }

        /// <summary>
        /// Obtém ou define o Cidade de entrega do Recebedor
        /// </summary>
        public string RecipientCity { get; private set; }

        /// <summary>
        /// Obtém ou define o UF de entrega do Recebedor
        /// </summary>
        public string RecipientStateUF { get; private set; }

        /// <summary>
        /// Obtém ou define o CEP de entrega do Recebedor
        /// </summary>
        public string RecipientZipCode { get; private set; }

        /// <summary>
        /// Obtém ou define o Código do País
        /// </summary>
        public string RecipientCountryBacenCode { get; private set; }

        /// <summary>
        /// Obtém ou define o Telefone do Recebedor
        /// </summary>
        public string RecipientPhone { get; private set; }

        /// <summary>
        /// Obtém ou define a propriedade se o Recebedor é contribuinte do ICMS 0=Destinatário Contribuinte 1=Destinatário Não Contribuinte 2=Destinatário Isento
        /// </summary>
        public int RecipientIcmsType { get; private set; }

        /// <summary>
        /// Obtém ou define o ICMS do Recebedor
        /// </summary>
        public string RecipientIcms { get; private set; }

        /// <summary>
        /// Obtém ou define o e-mail do Recebedor
        /// </summary>
        public string RecipientEmail { get; private set; }

        /// <summary>
        /// Obtém ou define o Código IBGE de inicio do serviço
        /// </summary>
        public string StartCityIbgeCode { get; private set; }

        /// <summary>
        /// Obtém ou define a Cidade de inicio do serviço
        /// </summary>
        public string StartCity { get; private set; }

        /// <summary>
        /// Obtém ou define a Sigla da UF de inicio do serviço
        /// </summary>
        public string StartStateUF { get; private set; }

        /// <summary>
        /// Obtém ou define a Código IBGE da cidade de fim do serviço
        /// </summary>
        public string EndCityIbgeCode { get; private set; }
        
        /// <summary>
        /// Obtém ou define a descrição do cidade de fim do serviço
        /// </summary>
        public string EndCity { get; private set; }

        /// <summary>
        /// Obtém ou define o sigla da UF fim do serviço
        /// </summary>
        public string EndStateUF { get; private set; }

        /// <summary>
        /// Obtém ou define o tomador do serviço
        /// </summary>
        public string TakenType { get; private set; }

        /// <summary>
        /// Obtém ou define o CNPJ/CPF do Tomador do serviço
        /// </summary>
        public string TakenCnpjCpf { get; private set; }

        /// <summary>
        /// Obtém ou define o CNPJ/CPF do Tomador do serviço Formatado
        /// </summary>
        public string TakenCnpjCpfFormatted { get; private set; }

        /// <summary>
        /// Obtém ou define o Nome do Tomador do serviço
        /// </summary>
        public string TakenName { get; private set; }

        /// <summary>
        /// Obtém ou define o Endereço de rua do Tomador do serviço
        /// </summary>
        public string TakenStreetAddress { get; private set; }

        /// <summary>
        /// Obtém ou define o número do endereço do Tomador do serviço
        /// </summary>
        public string TakenNumberAddress { get; private set; }

        /// <summary>
        /// Obtém ou define o complemento de endereço do Tomador do serviço
        /// </summary>
        public string TakenComplementAddress { get; private set; }

        /// <summary>
        /// Obtém ou define o bairro de entrega do Tomador do serviço
        /// </summary>
        public string TakenQuarter { get; private set; }

        /// <summary>
        /// Obtém ou define o Código do IBGE da Cidade do Tomador do serviço
        /// </summary>
        public string TakenCityIbgeCode { get; private set; }

        /// <summary>
        /// Obtém ou define o Cidade de entrega do Tomador do serviço
        /// </summary>
        public string TakenCity { get; private set; }

        /// <summary>
        /// Obtém ou define o UF de entrega do Tomador do serviço
        /// </summary>
        public string TakenStateUF { get; private set; }

        /// <summary>
        /// Obtém ou define o CEP de entrega do Tomador do serviço
        /// </summary>
        public string TakenZipCode { get; private set; }

        /// <summary>
        /// Obtém ou define o Código do País
        /// </summary>
        public string TakenCountryBacenCode { get; private set; }

        /// <summary>
        /// Obtém ou define o Telefone do Tomador do serviço
        /// </summary>
        public string TakenPhone { get; private set; }

        /// <summary>
        /// Obtém ou define a propriedade se o Tomador do serviço é contribuinte do ICMS 0=Destinatário Contribuinte 1=Destinatário Não Contribuinte 2=Destinatário Isento
        /// </summary>
        public int TakenIcmsType { get; private set; }

        /// <summary>
        /// Obtém ou define o ICMS do Tomador do serviço
        /// </summary>
        public string TakenIcms { get; private set; }

        /// <summary>
        /// Obtém ou define o e-mail do Tomador do serviço
        /// </summary>
        public string TakenEmail { get; private set; }

        /// <summary>
        /// Obtém ou define o Valor da BC do ICMS
        /// </summary>
        public string IcmsTotvBC { get; private set; }

        /// <summary>
        /// Obtém ou define o Valor Total de ICMS
        /// </summary>
        public string IcmsTotvICMS { get; private set; }

        /// <summary>
        /// Obtém ou define o Valor da BC do ICMS ST
        /// </summary>
        public string IcmsTotvBCST { get; private set; }

        /// <summary>
        /// Obtém  ou define o valor total do ICMS ST
        /// </summary>
        public string IcmsTotvST { get; private set; }

        /// <summary>
        /// Obtém ou define o valor total da nota fiscal
        /// </summary>
        public string IcmsTotvNF { get; private set; }

        /// <summary>
        /// Obtém ou define o valor total do ICMS ST
        /// </summary>
        private double icmsTotvST { get; set; }

        /// <summary>
        /// Obtém ou define o percentual de redução da BC do ICMS ST
        /// </summary>
        public string pRedBC { get; private set; }

        /// <summary>
        /// Obtém ou define o Aliquota do ICMS
        /// </summary>
        public string IcmsTotvAliq { get; set; }

        /// <summary>
        /// Obtém ou define o CST do ICMS para descrição em DANFE
        /// </summary>
        public string IcmsCst { get; private set; }

        /// <summary>
        /// Obtém ou define o Valor Total dos produtos
        /// </summary>
        public double TotvProd { get; private set; }

        /// <summary>
        /// Obtém ou define o Valor Total de Carga
        /// </summary>
        public string TotCarga { get; private set; }

        /// <summary>
        /// Obtém ou define o número dos volumes da carga
        /// </summary>
        public string VolumeNumber { get; private set; }

        /// <summary>
        /// Obtém ou define a marca dos volumes da carga
        /// </summary>
        public string VolumeMark { get; private set; }

        /// <summary>
        /// Obtém ou define a qunatidade dos volumes da carga
        /// </summary>
        public string VolumeAmount { get; private set; }

        /// <summary>
        /// Obtém ou define a qunatidade dos volumes da carga por tipo de unidade
        /// </summary>
        public string VolumeAmountUnit { get; private set; }

        /// <summary>
        /// Obtém ou define a qunatidade de volumes da carga em Cubics
        /// </summary>
        public string CubicMeters { get; private set; }

        /// <summary>
        /// Obtém ou define o Valor do volume da carga
        /// </summary>
        public double? VolumeValue { get; private set; }

        /// <summary>
        /// Obtém ou define o peso liquido da carga 
        /// </summary>
        public string NetWeight { get; private set; }

        /// <summary>
        /// Obtém ou define o peso bruto da carga
        /// </summary>
        public string GrossWeight { get; private set; }

        /// <summary>
        /// Obtém ou define a qunatidade do volume da carga
        /// </summary>
        public string MainProductDescription { get; private set; }

        /// <summary>
        /// Obtém ou define o resumo das informações adicionais
        /// </summary>
        public string AdditionalInformation { get; private set; }

        /// <summary>
        /// Obtém ou define o resumo das informações adicionais formatado
        /// </summary>
        public string AdditionalInformationFormatted { get; private set; }

        /// <summary>
        /// Obtém ou define a propriedade que indica se o emissor e também o fornecedor do software de emissão
        /// </summary>
        public bool IsOwnIssuer { get; private set; }
        
        /// <summary>
        /// Obtém ou define o protocolo de autorização
        /// </summary>
        public string Protocol { get; set; }
        
        /// <summary>
        /// Obtém ou define a Data do protocolo
        /// </summary>
        public string ProtocolDate { get; set; }

        /// <summary>
        /// Obtém ou define as Documentos Permitidos para Download do Danfe
        /// </summary>
        public List<object> InvoiceDownloadAllowedList { get; private set; }

        /// <summary>
        /// Obtém ou define o QRCode gerado com o Chave de acesso
        /// </summary>
        public string QRCode { get; private set; }

        /// <summary>
        /// Obtém ou define o QRCode em base 64
        /// </summary>
        public string QRCodeImage {
            get { return StringTools.GetBase64QrCode(this.urlQRCodeForm); }
        }

        /// <summary>
        /// Obtém ou define a URL para acesso ao QRCode
        /// </summary>
        public string urlQRCode { get; private set; }

        /// <summary>
        /// Obtém ou define a Unidade da carga
        /// </summary>
        public string VolumeUnitCode { get; private set; }

        /// <summary>
        /// Obtém ou define o tipo dos volumes da carga
        /// </summary>
        public string VolumeType { get; private set; }

        /// <summary>
        /// Obtém ou define a quantidade de carga
        /// </summary>
        public int LoadQuantity { get; private set; }

        /// <summary>
        /// Obtém ou define os Documentos Formatados de retorno
        /// </summary>
        public List<object> ReturnAccessKeysFormatted { get; private set; }

        /// <summary>
        /// Obtém ou define o número do documento do responsável técnico
        /// </summary>
        public string TechnicalRepresentativeDocument { get; private set; }

        /// <summary>
        /// Obtém ou define o Nome do responsável técnico
        /// </summary>
        public string TechnicalRepresentativeName { get; private set; }

        /// <summary>
        /// Obtém ou define o e-mail do responsável técnico
        /// </summary>
        public string TechnicalRepresentativeEmail { get; private set; }

        /// <summary>
        /// Obtém ou define o telefone do responsável técnico
        /// </summary>
        public string TechnicalRepresentativePhone { get; private set; }

        /// <summary>
        /// Obtém ou define os atributos das informações de impostos do item
        /// </summary>
        public List<object> ItemsFormatted { get; set; }

        #region Referentes ao CTe Globalizado

        /// <summary>
        /// Indica se o CTe é globalizado
        /// </summary>
        public string IsGlobalizedCTe { get; set; }

        /// <summary>
        /// Obtém ou define o código da modalidade do frete 
        /// </summary>
        public string ModalType { get; set; }

        /// <summary>
        /// Obtém ou define o total de páginas
        /// </summary>
        public string TotalPages { get; set; }

        /// <summary>
        /// Obtém ou define a página atual
        /// </summary>
        public string CurrentPage { get; set; }

        #endregion

        #endregion

        public AutonomousCTe(Invoice invoice, IConfiguration configuration) : base(invoice, configuration)
        { }

        /// <summary>
        /// Builds every printable and schema field in a fixed order, and later steps read values
        /// that earlier steps set. Transport data must be set before setDanfe, because a new access
        /// key is built from TransportCityIbgeCode and TransportCnpjCpf. Company, recipient and
        /// consignor must be set before setTaken, which copies from them. setIde must run before
        /// setLinkedMultimodal, which calls Equals on ServiceType. setDanfe must run before
        /// setQRCode, which puts Danfe in the link. Returns this instance so the caller gets the
        /// filled object.
        /// </summary>
        public override BaseAutonomous Create()
        {
            //propriedade para identificar o ambiente
            this.EnvironmentID = _invoice.EnvironmentID;
            // A missing sync flag counts as 0.
            this.IsSyncEmission = _invoice.IsSyncEmission.HasValue ? _invoice.IsSyncEmission.Value : 0;

            //todos os documentos do ACBR tem que ser apenas numerico
            this.FixDocument();

            //Setar a cidade de incio e fim de prestação do serviço
            setStartEndProvision();

            //Agrupar as notas do destinatario da cargado com pelo menos uma delas pelo mesmo DocRef
            setDocRefererByType();

            //Dados de transportador
            setTransport();

            //Dados do Emitente
            setCompany();

            //Dados do Recebedor
            setRecipient();

            //Dados do Consignador caso for Redespacho Intermediário
            setConsignor();

            //Setando tomador de acordo com tipo de emissão local inicio, local final, emitente, destintario, consignador e expedidor
            setTaken();

            //Setar informações da danfe
            setDanfe();

            //Setar informações de cbc da nota fiscal
            setIde();

            //Agregar informações de chave de Nota referenciada pelas notas do destinatario da cargado
            setInvoiceKey();

            //Setando dados da nota referenciada
            setDocReferer();

            //ModalType Rodoviario
            setModalRoad();

            //ModalType Aereo
            setModalAir();

            //ModalType AquaViario
            setModalWaterway();

            //ModalType ferroviario
            setModalRailway();

            //setMultiModal (se o cte for do tipo mutltimodal)
            setMultiModal();

            setLinkedMultimodal();

            //Setar informações totalizadores de impostos
            setTax();

            //Setando informações da carga 
            setItem();

            //Chave de Acesso de CTe de Substituição
            setSubstitutionAccessKey();

            //Chave de Acesso de CTe de Complemento
            setComplementaryAccessKey();

            //setAdditionalInformation
            setAdditionalInformation();

            //setProtocol
            setProtocol();

            //Seta um QRCode caso seja necessario
            setQRCode();

            //Lista de documentos que podem ser download da DANFE
            setAllowedDownloadList();

            //Setar os dados do Resposnável Técnico
            setTechnicalRepresentative();

            return this;
        }

        /// <summary>
        /// Fills the identification block: model, dates, UF code, print orientation, check digit,
        /// operation type and service type. It reads InvoiceCarrier.State and
        /// InvoiceCarrier.CarrierAddress, so InvoiceCarrier must not be null.
        /// </summary>
        protected virtual void setIde()
        {
            this.Model = EnumTools.GetDescription(_invoice.InvoiceModel);
            // The formatted issue date is built with the carrier's state time zone. IssueDateEvent
            // below uses the current time in that zone, not the issue date.
            this.IssueDateFormatted = DateTimeTools.GetFormattedNow(_invoice.InvoiceCarrier.State, _invoice.IssueDate.GetValueOrDefault());
            this.IssueDateEvent = DateTimeTools.GetFormattedNow(_invoice.InvoiceCarrier.State, DateTimeTools.GetNowByTimeZone(_invoice.InvoiceCarrier.State, true));
            // When the carrier has no address, the UF code falls back to the fixed value 35.
            // setAllowedDownloadList later compares this code.
            this.StateUFCode = _invoice.InvoiceCarrier.CarrierAddress != null ? _invoice.InvoiceCarrier.CarrierAddress.StateIbgeCode : 35;
            this.IssueDateReadable = _invoice.IssueDate.GetValueOrDefault().ToString("dd/MM/yyyy");
            this.IssueHourReadable = _invoice.IssueDate.GetValueOrDefault().ToString("HH:mm:ss");
            // When only the date matters and the entry/exit day equals the issue day, the
            // entry/exit value is replaced by the full issue timestamp. This writes back into the
            // invoice itself.
            if (_invoice.InputOutputDate.HasValue && !_invoice.UseInputOutputHour)
            {
                if (_invoice.InputOutputDate.GetValueOrDefault().Date == _invoice.IssueDate.GetValueOrDefault().Date)
                {
                    _invoice.InputOutputDate = _invoice.IssueDate.GetValueOrDefault();
                }
            }
            // The formatted entry/exit date and its time are filled only when the hour is in use;
            // otherwise they stay null.
            if (_invoice.UseInputOutputHour)
            {
                this.InputOutputDateFormatted = _invoice.InputOutputDate.HasValue ? DateTimeTools.GetFormattedNow(_invoice.CompanyFatAddress.StateUF, _invoice.InputOutputDate.GetValueOrDefault()) : string.Empty;
                this.InputOutputTimeReadable = _invoice.InputOutputDate.HasValue ? _invoice.InputOutputDate.Value.ToString("HH:mm") : string.Empty;
            }

            this.InputOutputDateReadable = _invoice.InputOutputDate.HasValue ? _invoice.InputOutputDate.Value.ToString("dd/MM/yyyy") : string.Empty;
            // Orientation ID 21 prints as type 1. Every other value, null included, prints as type
            // 2.
            this.PrintTypeID = _invoice.PrintOrientationID == (int)EnumPrintOrientation.Retrato ? (int)EnumInvoicePrintType.DanfeRetrato : (int)EnumInvoicePrintType.DanfePaisagem;
            // The control digit is the last character of the access key, so a key of "…7" gives 7.
            // Convert.ToInt32 on a non-digit last character throws a FormatException.
            this.DigitID = !string.IsNullOrEmpty(_invoice.Danfe) ? Convert.ToInt32(_invoice.Danfe.Substring(_invoice.Danfe.Length - 1, 1)) : 0;
            this.EmissionTypeID = 1;
            this.OperationType = 0;
            this.OperationTypeName = "CT-e Normal";

            // Operation type becomes 1 only when the complementary flag is true and a
            // complementary key is present. A flag without a key leaves it at 0.
            if (_invoice.IsComplementaryCTe.HasValue)
            {
                if (_invoice.IsComplementaryCTe.Value && !string.IsNullOrEmpty(_invoice.ComplementaryCTeAccessKey))
                {
                    this.OperationType = 1;
                }
            }
            // Multimodal takes precedence over subcontracting. A multimodal flag without an access
            // key falls through to the other branches.
            if (_invoice.InvoiceCarrier.isMultimodalCte.HasValue && _invoice.InvoiceCarrier.isMultimodalCte.Value && !string.IsNullOrEmpty(_invoice.InvoiceCarrier.MultimodalAccessKey))
            {
                this.ServiceType = "4";
                this.ServiceTypeName = "Multimodal";
            }
            else if (_invoice.IsSubcontractCTe == true)
            {
                this.ServiceType = "1";
                this.ServiceTypeName = "Subcontratação";
                // Only subcontracting changes the displayed operation name. Multimodal keeps "CT-e
                // Normal".
                this.OperationTypeName = "CT-e de Subcontratação";
            }
            else
            {
                this.ServiceType = "0";
                this.ServiceTypeName = "Normal";
            }

            this.TransactionNatureName = (_invoice.TransactionNature != null) ? _invoice.TransactionNature.Name : "";
            // Used when the invoice carries no default CFOP.
            this.DefaultCfopCode = (_invoice.DefaultCfopCode ?? "5353");
        }

        /// <summary>
        /// Builds the access key first, but only for invoices not yet issued. Issued invoices keep
        /// the key they already have.
        /// </summary>
        protected virtual void setDanfe()
        {
            if (!_invoice.Issued)
            {
                this.generateNewInvoiceKey();
            }

            this.Danfe = _invoice.Danfe;
            if (!string.IsNullOrEmpty(_invoice.Danfe))
            {
                // Inserts a space every 4 characters so the 44-digit key prints in 11 groups of 4.
                this.DanfeFormatted = TextTools.InsertValueInterval(_invoice.Danfe, 4, ' ');
            }
        }

        /// <summary>
        /// Sets series, number and the 8-digit numeric code of the key.
        /// </summary>
        protected virtual void setInvoiceKey()
        {
            this.InvoiceSerie = !string.IsNullOrEmpty(_invoice.InvoiceSerie) ? _invoice.InvoiceSerie : string.Empty;
            this.InvoiceNumber = _invoice.InvoiceNumber.HasValue ? _invoice.InvoiceNumber.GetValueOrDefault().ToString() : string.Empty;

            if (_invoice.InInquireDanfe)
            {
                // While the key is being queried, the code is the first character of OriginID
                // followed by OriginKey padded to 7 digits. For example, OriginID 3 and OriginKey
                // 42 give "30000042".
                this.InvoiceKey = _invoice.OriginID.ToString().Substring(0, 1) + _invoice.OriginKey.ToString().PadLeft(7, '0');
            }
            else
            {
                // The code comes from a CRC-32 of series + number, divided by 43 so it fits 8
                // digits. The largest 32-bit value, 4294967295, gives 99882960. This must stay
                // identical to the code computed in generateNewInvoiceKey, otherwise the key and
                // InvoiceKey disagree.
                var invoiceKey = CRC32.Compute(Encoding.UTF8.GetBytes(this.InvoiceSerie + this.InvoiceNumber));
                this.InvoiceKey = (invoiceKey / 43).ToString().PadLeft(8, '0');
            }
        }

        /// <summary>
        /// Splits the referenced documents into three lists by type: 1 for document by key, 2 for
        /// electronic note, 3 for other documents. Any other type is skipped.
        /// </summary>
        protected virtual void setDocRefererByType()
        {
            // When no references are given but a return access key exists, that key is added as a
            // single electronic-note reference. This way it still appears in InformationNFEs.
            if ((_invoice.RefInvoiceInformationList == null || _invoice.RefInvoiceInformationList.Count <= 0) && !string.IsNullOrEmpty(_invoice.ReturnAccessKey))
            {
                _invoice.RefInvoiceInformationList = new List<RefInvoiceInformation>();
                _invoice.RefInvoiceInformationList.Add(new RefInvoiceInformation()
                {
                    RefAccessKey = _invoice.ReturnAccessKey,
                    RefInvoiceTypeID = 2
                });
            }

            // The lists are always created, even when empty, so templates can iterate them without
            // null checks.
            this.InformationNFs = new List<object>();
            this.InformationNFEs = new List<object>();
            this.InformationOthersDocs = new List<object>();

            // Throws when the list is still null, which happens when there were no references and
            // no return access key.
            foreach (RefInvoiceInformation refInvoiceInformation in _invoice.RefInvoiceInformationList)
            {
                // Overwritten on every pass, so it ends holding the type of the last reference.
                this.RefInvoiceTypeID = (refInvoiceInformation.RefInvoiceTypeID ?? 0).ToString();

                if (refInvoiceInformation.RefInvoiceTypeID == 1) //1=chave
                {
                    // Accumulates "series/number; " for every type-1 reference, for example
                    // "1/123; 1/124; ".
                    this.RefererDocumentFormatted += $"{refInvoiceInformation.RefInvoiceSerie}/{refInvoiceInformation.RefDocNumber}; ";

                    string mod = string.Empty;
                    // Model ID 2 maps to "04". Everything else, including null and 1, maps to
                    // "01".
                    switch (refInvoiceInformation.RefInvoiceModelID ?? 0)
                    {
                        case 1:
                            mod = "01";
                            break;
                        case 2:
                            mod = "04";
                            break;
                        default:
                            mod = "01";
                            break;
                    }

                    // Tax values are sent as zero. The CFOP comes from the first item, so Items
                    // must hold at least one entry when a type-1 reference exists.
                    this.InformationNFs.Add(new
                    {
                        nRoma = string.IsNullOrEmpty(refInvoiceInformation.MailingNumber) ? string.Empty : StringTools.FormatMaxLength(refInvoiceInformation.MailingNumber, 20),
                        nPed = string.IsNullOrEmpty(refInvoiceInformation.OrderNumber) ? string.Empty : StringTools.FormatMaxLength(refInvoiceInformation.OrderNumber, 20),
                        mod = mod,
                        serie = refInvoiceInformation.RefInvoiceSerie,
                        nDoc = refInvoiceInformation.RefDocNumber,
                        dEmi = refInvoiceInformation.RefInvoiceDate.HasValue ? refInvoiceInformation.RefInvoiceDate.GetValueOrDefault().ToString("yyyy-MM-dd").FormatMaxLength(10) : string.Empty,
                        vBC = 0.0,
                        vICMS = 0.0,
                        vBCST = 0.0,
                        vST = 0.0,
                        vProd = 0.0,
                        vNF = 0.0,
                        nCFOP = _invoice.Items[0].TaxCfopCode,
                        nPeso = refInvoiceInformation.TotalWeight > 0 ? refInvoiceInformation.TotalWeight.HasValue ? refInvoiceInformation.TotalWeight.GetValueOrDefault().FormatDecimalEN(15, 3) : null : string.Empty,
                        PIN = string.IsNullOrEmpty(refInvoiceInformation.PINSuframa) ? string.Empty : StringTools.FormatMaxLength(refInvoiceInformation.PINSuframa, 9),
                        dPrev = refInvoiceInformation.RefExpectedDeliveryDate.HasValue ? refInvoiceInformation.RefExpectedDeliveryDate.HasValue ? refInvoiceInformation.RefExpectedDeliveryDate.GetValueOrDefault().ToString("yyyy-MM-dd").FormatMaxLength(10) : null : string.Empty
                    });
                }
                else if (refInvoiceInformation.RefInvoiceTypeID == 2) //2=Nota Eletronica
                {
                    this.InformationNFEs.Add(new
                    {
                        chave = refInvoiceInformation.RefAccessKey,
                        PIN = string.IsNullOrEmpty(refInvoiceInformation.PINSuframa) ? string.Empty : StringTools.FormatMaxLength(refInvoiceInformation.PINSuframa, 9),
                        dPrev = refInvoiceInformation.RefExpectedDeliveryDate.HasValue ? refInvoiceInformation.RefExpectedDeliveryDate.HasValue ? refInvoiceInformation.RefExpectedDeliveryDate.GetValueOrDefault().ToString("yyyy-MM-dd").FormatMaxLength(10) : null : string.Empty
                    });

                }
                else if (refInvoiceInformation.RefInvoiceTypeID == 3) //3=Outros Documentos
                {
                    // Unknown or missing document types fall back to "99", the same code as type
                    // 5.
                    string tpDoc = string.Empty;
                    switch (refInvoiceInformation.RefDocumentTypeID ?? 0)
                    {
                        case 1:
                            tpDoc = "00";
                            break;
                        case 2:
                            tpDoc = "10";
                            break;
                        case 3:
                            tpDoc = "59";
                            break;
                        case 4:
                            tpDoc = "65";
                            break;
                        case 5:
                            tpDoc = "99";
                            break;
                        default:
                            tpDoc = "99";
                            break;
                    }

                    this.InformationOthersDocs.Add(new
                    {
                        tpDoc = tpDoc,
                        descOutros = string.IsNullOrEmpty(refInvoiceInformation.RefDocumentDescription) ? string.Empty : StringTools.FormatMaxLength(refInvoiceInformation.RefDocumentDescription, 100),
                        nDoc = string.IsNullOrEmpty(refInvoiceInformation.RefDocNumber) ? string.Empty : refInvoiceInformation.RefDocNumber,
                        dEmi = refInvoiceInformation.RefInvoiceDate.HasValue ? refInvoiceInformation.RefInvoiceDate.HasValue ? refInvoiceInformation.RefInvoiceDate.GetValueOrDefault().ToString("yyyy-MM-dd").FormatMaxLength(10) : null : string.Empty,
                        vDocFisc = refInvoiceInformation.InvoiceTotalValue.HasValue && refInvoiceInformation.InvoiceTotalValue.GetValueOrDefault() > 0 ? refInvoiceInformation.InvoiceTotalValue.HasValue ? refInvoiceInformation.InvoiceTotalValue.GetValueOrDefault().FormatDecimalEN(15, 2) : null : string.Empty,
                        dPrev = refInvoiceInformation.RefExpectedDeliveryDate.HasValue ? refInvoiceInformation.RefExpectedDeliveryDate.HasValue ? refInvoiceInformation.RefExpectedDeliveryDate.GetValueOrDefault().ToString("yyyy-MM-dd").FormatMaxLength(10) : null : string.Empty
                    });
                }
            }
        }

        /// <summary>
        /// Keeps the return access key as the referenced key, only when one is present.
        /// </summary>
        protected virtual void setDocReferer()
        {
            if (string.IsNullOrEmpty(_invoice.ReturnAccessKey))
            {
                return;
            }

            this.RefererDanfe = _invoice.ReturnAccessKey;
        }

        /// <summary>
        /// The road modal applies only to a CTe whose carrier has an ANTT code. ModalType and
        /// ModalValue set here can be overwritten by the air, water, rail and multimodal steps that
        /// run after it.
        /// </summary>
        protected virtual void setModalRoad()
        {
            if (_invoice.InvoiceModel == EnumInvoiceModel.CTe && !string.IsNullOrEmpty(_invoice.InvoiceCarrier.AnttCode))
            {
                this.ModalType = "Rodoviário";
                this.ModalValue = "01";
                this.CollectionOrderList = new List<object>();

                // When the code has no digits at all, it becomes empty instead of null.
                this.roadANTTCode = !string.IsNullOrEmpty(StringTools.RemoveSpecialCharacters(_invoice.InvoiceCarrier.AnttCode, onlyNumeric: true)) ? StringTools.RemoveSpecialCharacters(_invoice.InvoiceCarrier.AnttCode, onlyNumeric: true) : string.Empty;

                // CollectionOrderList on the carrier must not be null in this branch.
                _invoice.InvoiceCarrier.CollectionOrderList.ForEach(x =>
                {
                    this.CollectionOrderList.Add(new
                    {
                        serie = string.IsNullOrEmpty(x.Serial) ? string.Empty : StringTools.FormatMaxLength(x.Serial, 3),
                        nOCC = StringTools.FormatMaxLength(x.OccNumber.ToString(), 6),
                        dEmi = StringTools.FormatMaxLength(x.EmissionDate.ToString("yyyy-MM-dd"), 10),
                        CNPJ = DocumentValidation.FixCnpjCpf(x.CNPJ),
                        cInt = string.IsNullOrEmpty(x.InternalCode) ? string.Empty : StringTools.FormatMaxLength(x.InternalCode, 10),
                        IE = StringTools.FormatMaxLength(Parser.ToInt64(Text.GetNumericCharacters(x.IE)).ToString(), 15),
                        UF = StringTools.FormatMaxLength(x.UF, 2),
                        fone = string.IsNullOrEmpty(x.Phone) ? string.Empty : StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(x.Phone, onlyNumeric: true).Replace(" ", ""), 14)
                    });
                });
            }
        }

        /// <summary>
        /// The air modal needs the expected delivery date, fare class and fare value all present.
        /// </summary>
        protected virtual void setModalAir()
        {
            if (_invoice.InvoiceModel == EnumInvoiceModel.CTe && _invoice.InvoiceCarrier.ExpectedDeliveryDate != null && _invoice.InvoiceCarrier.FareClassID != null && _invoice.InvoiceCarrier.FareValue != null)
            {
                this.ModalType = "Aéreo";
                this.ModalValue = "02";
                this.FareValue = _invoice.InvoiceCarrier.FareValue.HasValue ? _invoice.InvoiceCarrier.FareValue.GetValueOrDefault().FormatDecimalEN(15, 2) : null;
                this.HandlingInformationList = new List<object>();
                this.DangerousItemList = new List<object>();

                // Class IDs outside 1 to 3 leave FareClass and FareClassName empty.
                switch (_invoice.InvoiceCarrier.FareClassID)
                {
                    case 1:
                        this.FareClass = "M";
                        this.FareClassName = "M - Tarifa Mínima";
                        break;
                    case 2:
                        this.FareClass = "G";
                        this.FareClassName = "G - Tarifa Geral";
                        break;
                    case 3:
                        this.FareClass = "E";
                        this.FareClassName = "E - Tarifa Específica";
                        break;
                    default:
                        break;
                }

                this.DraftNumber = string.IsNullOrEmpty(_invoice.InvoiceCarrier.DraftNumber) ? string.Empty : StringTools.FormatMaxLength(_invoice.InvoiceCarrier.DraftNumber, 9);
                this.OperationNumber = string.IsNullOrEmpty(_invoice.InvoiceCarrier.OperationNumber) ? string.Empty : StringTools.FormatMaxLength(_invoice.InvoiceCarrier.OperationNumber, 11);
                this.ExpectedDeliveryDate = _invoice.InvoiceCarrier.ExpectedDeliveryDate != null ? StringTools.FormatMaxLength(_invoice.InvoiceCarrier.ExpectedDeliveryDate.GetValueOrDefault().ToString("yyyy-MM-dd"), 10) : null;
                // Formatted as length X width X height from the first item, only when all three
                // are positive. Otherwise it is empty. Items must not be empty here.
                this.LoadDimension = (_invoice.Items[0].Width != null && _invoice.Items[0].Heigth != null && _invoice.Items[0].Length != null && _invoice.Items[0].Width > 0 && _invoice.Items[0].Heigth > 0 && _invoice.Items[0].Length > 0) ? (_invoice.Items[0].Length.HasValue ? _invoice.Items[0].Length.GetValueOrDefault().FormatDecimalEN(4, 0) : null) + "X" + (_invoice.Items[0].Width.HasValue ? _invoice.Items[0].Width.GetValueOrDefault().FormatDecimalEN(4, 0) : null) + "X" + (_invoice.Items[0].Heigth.HasValue ? _invoice.Items[0].Heigth.GetValueOrDefault().FormatDecimalEN(4, 0) : null) : string.Empty;

                this.FareCode = string.IsNullOrEmpty(_invoice.InvoiceCarrier.FareCode) ? string.Empty : StringTools.FormatMaxLength(_invoice.InvoiceCarrier.FareCode, 4);

                // HandlingInformation and InvoiceDangerousItem must not be null in this branch.
                _invoice.InvoiceCarrier.HandlingInformation.ForEach(x =>
                {
                    HandlingInformationList.Add(new
                    {
                        ItemID = x.Code.ToString().PadLeft(2, '0'),
                        HandlingInformationName = getHandlingInformationName(x.Code)
                    });
                });

                _invoice.InvoiceCarrier.InvoiceDangerousItem.ForEach(x =>
                {
                    DangerousItemList.Add(new
                    {
                        nONU = string.IsNullOrEmpty(x.ONUNumber) ? string.Empty : StringTools.FormatMaxLength(x.ONUNumber, 4),
                        nRisco = x.DangerousArticlesVolNumber != null ? StringTools.FormatMaxLength(x.DangerousArticlesVolNumber.ToString(), 20) : null,
                        qTotEmb = x.DangerousArticlesQuantity != null ? StringTools.FormatMaxLength(x.DangerousArticlesQuantity.ToString(), 20) : null,
                        unid = StringTools.FormatMaxLength(x.MeasurementUnitID.ToString(), 1),
                    });
                });
            }
        }

        /// <summary>
        /// Returns the printable label for a handling code. Codes outside the table return an empty
        /// string.
        /// </summary>
        private string getHandlingInformationName(int handlingInfoID)
        {
            if (new Dictionary<int, string>()
            {
                { 1, "01 - certificado do expedidor para embarque de animal vivo" },
                { 2, "02 - artigo perigoso conforme Declaração do Expedidor anexa" },
                { 3, "03 - somente em aeronave cargueira" },
                { 4, "04 - artigo perigoso - declaração do expedidor não requerida" },
                { 5, "05 - artigo perigoso em quantidade isenta" },
                { 6, "06 - gelo seco para refrigeração (especificar no campo observações a quantidade)" },
                { 7, "07 - não restrito (especificar a Disposição Especial no campo observações)" },
                { 8, "08 - artigo perigoso em carga consolidada (especificar a quantidade no campo observações)" },
                { 9, "09 - autorização da autoridade governamental anexa (especificar no campo observações)" },
                { 10, "10 – baterias de íons de lítio em conformidade com a Seção II da PI965 – CAO" },
                { 11, "11 - baterias de íons de lítio em conformidade com a Seção II da PI966" },
                { 12, "12 - baterias de íons de lítio em conformidade com a Seção II da PI967" },
                { 13, "13 – baterias de metal lítio em conformidade com a Seção II da PI968 — CAO" },
                { 14, "14 - baterias de metal lítio em conformidade com a Seção II da PI969" },
                { 15, "15 - baterias de metal lítio em conformidade com a Seção II da PI970" },
                { 99, "99 - outro (especificar no campo observações)" },
            }.TryGetValue(handlingInfoID, out var returnValue))
                return returnValue;
            else
                return string.Empty;
        }

        /// <summary>
        /// The waterway modal needs the AFRMM value, additional shipping and a ship identification.
        /// </summary>
        protected virtual void setModalWaterway()
        {
            if (_invoice.InvoiceModel == EnumInvoiceModel.CTe && _invoice.InvoiceCarrier.InstallmentAFRMM != null && _invoice.InvoiceCarrier.AdditionalShipping != null && !string.IsNullOrEmpty(_invoice.InvoiceCarrier.ShipIdentification))
            {
                this.ModalType = "Aquaviário";
                this.ModalValue = "03";
                this.InstallmentAFRMM = _invoice.InvoiceCarrier.InstallmentAFRMM.HasValue ? _invoice.InvoiceCarrier.InstallmentAFRMM.GetValueOrDefault().FormatDecimalEN(15, 2) : null;
                this.AdditionalShipping = _invoice.InvoiceCarrier.AdditionalShipping.HasValue ? _invoice.InvoiceCarrier.AdditionalShipping.GetValueOrDefault().FormatDecimalEN(15, 2) : null;
                this.ShipIdentification = StringTools.FormatMaxLength(_invoice.InvoiceCarrier.ShipIdentification, 60);
                this.FerryList = new List<object>();
                _invoice.InvoiceCarrier.FerryList.ForEach(x =>
                {
                    this.FerryList.Add(new
                    {
                        balsa = StringTools.FormatMaxLength(x.FerryIdentification, 60)
                    });
                });

                // A missing trip number or 0 produces an empty string.
                this.TripNumber = _invoice.InvoiceCarrier.TripNumber != null && _invoice.InvoiceCarrier.TripNumber != 0 ? _invoice.InvoiceCarrier.TripNumber != null ? StringTools.FormatMaxLength(_invoice.InvoiceCarrier.TripNumber.GetValueOrDefault().ToString(), 10) : null : string.Empty;

                // Direction IDs 1 to 4 map to N, S, L and O. Other values leave it null.
                switch (_invoice.InvoiceCarrier.TripDirectionID)
                {
                    case 1: this.TripDirectionID = "N"; break;
                    case 2: this.TripDirectionID = "S"; break;
                    case 3: this.TripDirectionID = "L"; break;
                    case 4: this.TripDirectionID = "O"; break;
                    default: break;
                }

                this.ShipIrin = _invoice.InvoiceCarrier.ShipIrin != null ? StringTools.FormatMaxLength(_invoice.InvoiceCarrier.ShipIrin, 10) : null;

                this.ContainerDetails = new List<object>();
                _invoice.InvoiceCarrier.ContainerDetails.ForEach(x =>
                {
                    List<object> seals = new List<object>();
                    List<object> nFInformationList = new List<object>();
                    List<object> nFEInformationList = new List<object>();

                    x.Seals.ForEach(y =>
                    {
                        seals.Add(new
                        {
                            nLacre = y.SealNumber
                        });
                    });


                    x.NFInformationList.ForEach(y =>
                    {
                        nFInformationList.Add(new
                        {
                            serie = y.Serie,
                            subserie_nDoc = y.Number,
                            qRat = y.ProratedUnitMeasure > 0 ? y.ProratedUnitMeasure.GetValueOrDefault().FormatDecimalEN(15, 2) : String.Empty
                        });
                    });

                    x.NFEInformationList.ForEach(y =>
                    {
                        nFEInformationList.Add(new
                        {
                            chNFe = y.Danfe,
                            qRat = y.ProratedUnitMeasure > 0 ? y.ProratedUnitMeasure.GetValueOrDefault().FormatDecimalEN(15, 2) : String.Empty
                        });
                    });

                    this.ContainerDetails.Add(new
                    {
                        nCont = StringTools.FormatMaxLength(x.ContainerIdentification, 20),
                        lacre = seals,
                        detNFContainer = nFInformationList,
                        detNFEContainer = nFEInformationList,
                        detNFContainerCollapse = (nFEInformationList.Count > 0).ToString()
                    });
                });
            }
        }

        /// <summary>
        /// The rail modal applies whenever a traffic type and a flow exist. Unlike the other
        /// modals, it does not check the invoice model.
        /// </summary>
        protected virtual void setModalRailway()
        {
            if (_invoice.InvoiceCarrier.TrafficTypeID != null && !string.IsNullOrEmpty(_invoice.InvoiceCarrier.RailwayFlow))
            {
                this.ModalType = "Ferroviário";
                this.ModalValue = "04";

                this.RailwayInvolvedList = new List<object>();

                if (_invoice.InvoiceCarrier.TrafficTypeID.Value > 0)
                {
                    // Stored IDs start at 1 while the schema codes start at 0. For example, ID 2
                    // becomes "1" (Mútuo).
                    this.TrafficType = StringTools.FormatMaxLength((_invoice.InvoiceCarrier.TrafficTypeID.Value - 1).ToString(), 1);
                    switch (this.TrafficType)
                    {
                        case "0": this.TrafficTypeName = "Próprio"; break;
                        case "1": this.TrafficTypeName = "Mútuo"; break;
                        case "2": this.TrafficTypeName = "Rodoferroviário;"; break;
                        case "3": this.TrafficTypeName = "Rodoviário.;"; break;
                    }
                }

                this.RailwayFlow = StringTools.FormatMaxLength(_invoice.InvoiceCarrier.RailwayFlow.ToString(), 10);

                // Billing responsible, issuing railway and mutual freight are filled only when all
                // three are present. Otherwise BillingResponsible is cleared.
                if (_invoice.InvoiceCarrier.BillingResponsibleID != null && _invoice.InvoiceCarrier.IssuerRailway != null && _invoice.InvoiceCarrier.MutualTrafficFreightValue != null)
                {
                    this.BillingResponsible = StringTools.FormatMaxLength(_invoice.InvoiceCarrier.BillingResponsibleID.ToString(), 1);
                    this.IssuerRailway = StringTools.FormatMaxLength(_invoice.InvoiceCarrier.IssuerRailway.ToString(), 1);
                    this.MutualTrafficFreightValue = _invoice.InvoiceCarrier.MutualTrafficFreightValue.HasValue ? _invoice.InvoiceCarrier.MutualTrafficFreightValue.GetValueOrDefault().FormatDecimalEN(4, 0) : null;
                    this.DanfeCTeOrigin = _invoice.InvoiceCarrier.DanfeCTeOrigin;

                    switch (this.BillingResponsible)
                    {
                        case "1": this.BillingResponsibleName = "Ferrovia de origem"; break;
                        case "2": this.BillingResponsibleName = "Ferrovia de destino"; break;
                        // Any value other than "2" is shown as the origin railway.
                        default: this.BillingResponsibleName = "Ferrovia de origem"; break;
                    }
                    switch (this.IssuerRailway)
                    {
                        case "1": this.IssuerRailwayName = "Ferrovia de origem"; break;
                        case "2": this.IssuerRailwayName = "Ferrovia de destino"; break;
                        default: this.IssuerRailwayName = "Ferrovia de origem"; break;
                    };
                }
                else { this.BillingResponsible = string.Empty; };

                _invoice.InvoiceCarrier.RailwayInvolvedList.ForEach(x =>
                {
                    this.RailwayInvolvedList.Add(new
                    {
                        CNPJ = DocumentValidation.FixCnpjCpf(x.CNPJ),
                        cInt = string.IsNullOrEmpty(x.InternalCode) ? string.Empty : StringTools.FormatMaxLength(x.InternalCode, 10),
                        IE = !string.IsNullOrEmpty(x.IE) ? StringTools.FormatMaxLength(Parser.ToInt64(Text.GetNumericCharacters(x.IE)).ToString(), 15) : string.Empty,
                        xNome = StringTools.FormatMaxLength(x.OfficialName, 60),
                        xLgr = StringTools.FormatMaxLength(x.Street, 255),
                        nro = string.IsNullOrEmpty(x.Number) ? string.Empty : StringTools.FormatMaxLength(x.Number, 60),
                        xCpl = string.IsNullOrEmpty(x.Complement) ? string.Empty : StringTools.FormatMaxLength(x.Complement, 60),
                        xBairro = string.IsNullOrEmpty(x.Quarter) ? string.Empty : StringTools.FormatMaxLength(x.Quarter, 60),
                        xMun = StringTools.FormatMaxLength(x.City, 60),
                        cMun = x.CityIbgeCode != null ? StringTools.RemoveSpecialCharacters(NumericTools.FormatLength(x.CityIbgeCode.GetValueOrDefault(), 7), onlyNumeric: true) : null,
                        Zipcode = StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(x.Zipcode, onlyNumeric: true), 8),
                        UF = StringTools.FormatMaxLength(x.UF, 2)
                    });
                });
            }
        }

        /// <summary>
        /// Runs after the other modals, so when it applies it overrides their ModalType and
        /// ModalValue.
        /// </summary>
        protected virtual void setMultiModal()
        {
            if (!string.IsNullOrEmpty(_invoice.InvoiceCarrier.OperatorCertificateNumber) && _invoice.InvoiceCarrier.TradableIndicatorID != null)
            {
                this.ModalType = "Multimodal";
                this.ModalValue = "06";
                this.OperatorCertificateNumber = string.IsNullOrEmpty(_invoice.InvoiceCarrier.OperatorCertificateNumber) ? string.Empty : StringTools.FormatMaxLength(_invoice.InvoiceCarrier.OperatorCertificateNumber, 20);
                // Same offset as the traffic type: ID 1 becomes "0" and ID 2 becomes "1".
                this.TradableIndicator = StringTools.FormatMaxLength((_invoice.InvoiceCarrier.TradableIndicatorID - 1).ToString(), 1);
                // Insurance data is kept only when all four insurance fields are filled.
                // hasInsurerInformation tells the template which case applies.
                if (!string.IsNullOrEmpty(_invoice.InvoiceCarrier.InsurerName) && !string.IsNullOrEmpty(_invoice.InvoiceCarrier.InsurerCNPJ) && !string.IsNullOrEmpty(_invoice.InvoiceCarrier.PolicyNumber) && !string.IsNullOrEmpty(_invoice.InvoiceCarrier.RegistrationNumber))
                {
                    this.InsurerName = StringTools.FormatMaxLength(_invoice.InvoiceCarrier.InsurerName, 30);
                    this.InsurerCNPJ = StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(_invoice.InvoiceCarrier.InsurerCNPJ, onlyNumeric: true), 14);
                    this.PolicyNumber = StringTools.FormatMaxLength(_invoice.InvoiceCarrier.PolicyNumber, 20);
                    this.RegistrationNumber = StringTools.FormatMaxLength(_invoice.InvoiceCarrier.RegistrationNumber, 20);

                    this.hasInsurerInformation = "1";
                }
                else
                {
                    this.hasInsurerInformation = "0";
                }
            }
        }

        /// <summary>
        /// For multimodal service, fills the consignor fields from the carrier. Because it runs
        /// after setTaken, these values do not reach the service payer fields.
        /// </summary>
        protected virtual void setLinkedMultimodal()
        {
            // ServiceType must already be set by setIde, or this call throws.
            if (this.ServiceType.Equals("4"))
            {
                // A document that cleans to empty is padded to 11 places, otherwise to 14.
                var iCpfOcnpj = String.IsNullOrEmpty(StringTools.CleanDocument(_invoice.InvoiceCarrier.CnpjCpf)) ? _invoice.InvoiceCarrier.CnpjCpf.PadLeft(11, '0') : _invoice.InvoiceCarrier.CnpjCpf.PadLeft(14, '0');
                if (!string.IsNullOrEmpty(StringTools.CleanDocument(iCpfOcnpj)))
                {
                    if (ValidationTools.IsCnpj(iCpfOcnpj))
                    {
                        this.ConsignorCPFCNPJ = StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(iCpfOcnpj, onlyNumeric: true), 14, onlyNumeric: true);
                    }
                    else
                    {
                        this.ConsignorCPFCNPJ = StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(iCpfOcnpj, onlyNumeric: true), 11, onlyNumeric: true);
                    }
                }
                this.ConsignorIE = (string.IsNullOrEmpty(_invoice.InvoiceCarrier.Ie) || ValidationTools.IsIeIsento(_invoice.InvoiceCarrier.Ie)) ? string.Empty : ValidationTools.FormatIe(_invoice.InvoiceCarrier.State, _invoice.InvoiceCarrier.Ie, false);
                this.ConsignorOfficialName = (this.EnvironmentID == (int)EnumInvoiceIdEnvironment.Production) ? (!string.IsNullOrEmpty(_invoice.PersonInvoice.OfficialName) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(_invoice.InvoiceCarrier.Name, onlyNumeric: true, replaceAccent: false, lettersNoAccente: false, specialCharacters: "+"), 60, true) : string.Empty) : "CTE EMITIDO EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL";
                this.ConsignorStreet = (!string.IsNullOrEmpty(_invoice.InvoiceCarrier.CarrierAddress?.Address)) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(_invoice.InvoiceCarrier.CarrierAddress.Address, onlyNumeric: true), 60, true) : string.Empty;
                this.ConsignorNumber = (!string.IsNullOrEmpty(StringTools.RemoveSpecialCharacters(_invoice.InvoiceCarrier.CarrierAddress?.Number, onlyNumeric: true))) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(_invoice.InvoiceCarrier.CarrierAddress.Number, onlyNumeric: true), 60, true) : "SN";
                this.ConsignorComplement = (!string.IsNullOrEmpty(_invoice.InvoiceCarrier.CarrierAddress?.Complement)) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(_invoice.InvoiceCarrier.CarrierAddress.Complement, onlyNumeric: true), 60, true) : string.Empty;
                this.ConsignorNeighbor = (!string.IsNullOrEmpty(_invoice.InvoiceCarrier.CarrierAddress?.Quarter)) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(_invoice.InvoiceCarrier.CarrierAddress.Quarter, onlyNumeric: true), 60, true) : string.Empty;
                this.ConsignorCityIbgeCode = _invoice.InvoiceCarrier.CarrierAddress == null ? null : StringTools.RemoveSpecialCharacters(NumericTools.FormatLength(_invoice.InvoiceCarrier.CarrierAddress.CityIbgeCode, 7), onlyNumeric: true);
                this.ConsignorCity = (!string.IsNullOrEmpty(_invoice.InvoiceCarrier.CarrierAddress?.City)) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(_invoice.InvoiceCarrier.CarrierAddress.City, onlyNumeric: true), 60, true) : string.Empty;
                this.ConsignorZipcode = (!string.IsNullOrEmpty(_invoice.InvoiceCarrier.CarrierAddress?.Zipcode)) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(_invoice.InvoiceCarrier.CarrierAddress.Zipcode, onlyNumeric: true), 8, false).PadLeft(8, '0') : string.Empty;
                this.ConsignorUF = (!string.IsNullOrEmpty(_invoice.InvoiceCarrier.CarrierAddress?.State)) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(_invoice.InvoiceCarrier.CarrierAddress.State, onlyNumeric: true).ToUpper(), 2, true) : string.Empty;
                // A missing or zero country code falls back to "1058". The same fallback is used
                // in every address.
                this.ConsignorCountryIbgeCode = (_invoice.InvoiceCarrier.CarrierAddress?.CountryBacenCode > 0) ? StringTools.RemoveSpecialCharacters(NumericTools.FormatLength(_invoice.InvoiceCarrier.CarrierAddress.CountryBacenCode, 4), specific: true, onlyNumeric: true) : "1058";
                this.ConsignorCountry = StringTools.FormatMaxLength(_invoice.CompanyFatAddress.Country, 60);
            }
            // The multimodal access key is cut to 44 characters, the length of an access key. It
            // is empty when absent.
            this.MultimodalAccessKey = String.IsNullOrEmpty(_invoice.InvoiceCarrier.MultimodalAccessKey) ? string.Empty : StringTools.FormatMaxLength(_invoice.InvoiceCarrier.MultimodalAccessKey, 44);
        }

        protected virtual void setSubstitutionAccessKey()
        {
            // The key is kept only when the substitution flag is true and a key exists.
            this.SubstitutionAccessKey = (_invoice.IsSubstitutionCTe.HasValue && _invoice.IsSubstitutionCTe.Value && !string.IsNullOrEmpty(_invoice.SubstitutionAccessKey)) ? StringTools.FormatMaxLength(_invoice.SubstitutionAccessKey, 44) : string.Empty;
        }

        protected virtual void setComplementaryAccessKey()
        {
            this.ComplementaryAccessKey = (_invoice.IsComplementaryCTe.HasValue && _invoice.IsComplementaryCTe.Value && !string.IsNullOrEmpty(_invoice.ComplementaryCTeAccessKey)) ? StringTools.FormatMaxLength(_invoice.ComplementaryCTeAccessKey, 44) : string.Empty;
        }

        /// <summary>
        /// Setando o Transportador
        /// </summary>
        protected virtual void setTransport()
        {
            // If CleanDocument returns empty, the raw document is padded to 11 digits, otherwise
            // to 14. IsCnpj below then decides whether it is formatted as CNPJ or CPF.
            var iCpfOcnpj = String.IsNullOrEmpty(StringTools.CleanDocument(_invoice.InvoiceCarrier.CnpjCpf)) ? _invoice.InvoiceCarrier.CnpjCpf.PadLeft(11, '0') : _invoice.InvoiceCarrier.CnpjCpf.PadLeft(14, '0');
            if (!string.IsNullOrEmpty(StringTools.CleanDocument(iCpfOcnpj)))
            {
                if (ValidationTools.IsCnpj(iCpfOcnpj))
                {
                    this.TransportCnpjCpf = StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(iCpfOcnpj, onlyNumeric: true), 14, onlyNumeric: true);
                    this.TransportCnpjCpfFormatted = StringTools.FormatCnpj(this.TransportCnpjCpf);
                }
                else
                {
                    this.TransportCnpjCpf = StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(iCpfOcnpj, onlyNumeric: true), 11, onlyNumeric: true);
                    this.TransportCnpjCpfFormatted = StringTools.FormatCpf(this.TransportCnpjCpf);
                }
            }
            // Outside environment 1, the name is replaced with the fixed homologation notice,
            // whatever the real name is.
            this.TransportName = (this.EnvironmentID == (int)EnumInvoiceIdEnvironment.Production) ? ((!string.IsNullOrEmpty(_invoice.InvoiceCarrier.Name)) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(_invoice.InvoiceCarrier.Name, onlyNumeric: true, replaceAccent: false, lettersNoAccente: false, specialCharacters: "+"), 60, true) : string.Empty) : "CTE EMITIDO EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL";
            // A missing CRT defaults to "1". getListTax treats "1" and "4" as Simples Nacional.
            this.TransportCRT = _invoice.InvoiceCarrier.Crt != null ? StringTools.FormatMaxLength(_invoice.InvoiceCarrier.Crt.ToString(), 1) : "1";
            this.TransportIE = (string.IsNullOrEmpty(_invoice.InvoiceCarrier.Ie) || ValidationTools.IsIeIsento(_invoice.InvoiceCarrier.Ie)) ? string.Empty : ValidationTools.FormatIe(_invoice.InvoiceCarrier.State, _invoice.InvoiceCarrier.Ie, false);
            this.TransportIEST = (string.IsNullOrEmpty(_invoice.InvoiceCarrier.IeST) || ValidationTools.IsIeIsento(_invoice.InvoiceCarrier.IeST)) ? string.Empty : ValidationTools.FormatIe(_invoice.InvoiceCarrier.State, _invoice.InvoiceCarrier.IeST, false);
            this.TransportStreetAddress = (!string.IsNullOrEmpty(_invoice.InvoiceCarrier.CarrierAddress?.Address)) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(_invoice.InvoiceCarrier.CarrierAddress.Address, onlyNumeric: true), 60, true) : string.Empty;
            this.TransportNumberAddress = (!string.IsNullOrEmpty(_invoice.InvoiceCarrier.CarrierAddress?.Number)) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(_invoice.InvoiceCarrier.CarrierAddress.Number, onlyNumeric: true), 60, true) : string.Empty;
            this.TransportComplementAddress = (!string.IsNullOrEmpty(_invoice.InvoiceCarrier.CarrierAddress?.Complement)) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(_invoice.InvoiceCarrier.CarrierAddress.Complement, onlyNumeric: true), 60, true) : string.Empty;
            this.TransportQuarter = (!string.IsNullOrEmpty(_invoice.InvoiceCarrier.CarrierAddress?.Quarter)) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(_invoice.InvoiceCarrier.CarrierAddress.Quarter, onlyNumeric: true), 60, true) : string.Empty;
            this.TransportCityIbgeCode = _invoice.InvoiceCarrier.CarrierAddress == null ? string.Empty : StringTools.RemoveSpecialCharacters(NumericTools.FormatLength(_invoice.InvoiceCarrier.CarrierAddress.CityIbgeCode, 7), onlyNumeric: true);
            this.TransportCity = !string.IsNullOrEmpty(_invoice.InvoiceCarrier.CarrierAddress?.City) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(_invoice.InvoiceCarrier.CarrierAddress.City, onlyNumeric: true), 60, true) : string.Empty;
            this.TransportStateUF = !string.IsNullOrEmpty(_invoice.InvoiceCarrier.CarrierAddress?.State) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(_invoice.InvoiceCarrier.CarrierAddress.State, onlyNumeric: true).ToUpper(), 2, onlyNumeric: true) : string.Empty;
            // The ZIP code is reduced to digits, cut to 8 and left-padded with zeros, so
            // "1234-567" becomes "01234567".
            this.TransportZipCode = !string.IsNullOrEmpty(_invoice.InvoiceCarrier.CarrierAddress?.Zipcode) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(_invoice.InvoiceCarrier.CarrierAddress.Zipcode, onlyNumeric: true), 8, false).PadLeft(8, '0') : string.Empty;
            this.TransportCountryBacenCode = _invoice.InvoiceCarrier.CarrierAddress?.CountryBacenCode > 0 ? StringTools.RemoveSpecialCharacters(NumericTools.FormatLength(_invoice.InvoiceCarrier.CarrierAddress.CountryBacenCode, 4), specific: true, onlyNumeric: true) : "1058";
        }

        /// <summary>
        /// Setando os dados da Empresa Emitente
        /// </summary>
        protected virtual void setCompany()
        {
            // Without company or billing address, every company field stays null. setTaken then
            // copies those nulls.
            if (_invoice.Company == null || _invoice.CompanyFatAddress == null)
            {
                return;
            }

            if (!string.IsNullOrEmpty(StringTools.CleanDocument(_invoice.Company.Cnpj)))
            {
                if (ValidationTools.IsCnpj(_invoice.Company.Cnpj))
                {
                    this.CompanyCnpj = StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(_invoice.Company.Cnpj, onlyNumeric: true), 14, onlyNumeric: true);
                    this.CompanyCnpjFormatted = StringTools.FormatCnpj(this.CompanyCnpj);
                }
                else
                {
                    this.CompanyCnpj = StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(_invoice.Company.Cnpj, onlyNumeric: true), 11, onlyNumeric: true);
                    this.CompanyCnpjFormatted = StringTools.FormatCpf(this.CompanyCnpj);
                }
            }

            this.IsGlobalizedCTe = _invoice.IsGlobalizedCTe.GetValueOrDefault() ? "1" : "";
            // A globalized CTe with several senders prints "DIVERSOS" instead of the company name.
            this.CompanyName = (!_invoice.IsGlobalizedCTe.GetValueOrDefault() || !_invoice.IsMultipleSenders.GetValueOrDefault()) ? (!string.IsNullOrEmpty(_invoice.Company.OfficialName) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(_invoice.Company.OfficialName, onlyNumeric: true, replaceAccent: false, lettersNoAccente: false, specialCharacters: "+"), 60, true) : string.Empty) : "DIVERSOS";

            // The homologation notice overrides both the real name and "DIVERSOS".
            if (this.EnvironmentID != (int)EnumInvoiceIdEnvironment.Production)
            {
                this.CompanyName = "CTE EMITIDO EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL";
            }
            this.CompanyStreetAddress = !string.IsNullOrEmpty(_invoice.CompanyFatAddress.StreetName) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(_invoice.CompanyFatAddress.StreetName, onlyNumeric: true), 60, true) : string.Empty;
            // An address number with no digits is printed as "SN".
            this.CompanyNumberAddress = !string.IsNullOrEmpty(StringTools.RemoveSpecialCharacters(_invoice.CompanyFatAddress.StreetNumber, onlyNumeric: true)) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(_invoice.CompanyFatAddress.StreetNumber, onlyNumeric: true), 60, true) : "SN";
            this.CompanyComplementAddress = !string.IsNullOrEmpty(_invoice.CompanyFatAddress.AddressComplement) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(_invoice.CompanyFatAddress.AddressComplement, onlyNumeric: true), 60, true) : string.Empty;
            this.CompanyQuarter = !string.IsNullOrEmpty(_invoice.CompanyFatAddress.Quarter) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(_invoice.CompanyFatAddress.Quarter, onlyNumeric: true), 60, true) : string.Empty;
            this.CompanyCityIbgeCode = StringTools.RemoveSpecialCharacters(NumericTools.FormatLength(_invoice.CompanyFatAddress.CityIbgeCode, 7), onlyNumeric: true);
            this.CompanyCity = !string.IsNullOrEmpty(_invoice.CompanyFatAddress.City) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(_invoice.CompanyFatAddress.City, onlyNumeric: true), 60, true) : string.Empty;
            this.CompanyStateUF = !string.IsNullOrEmpty(_invoice.CompanyFatAddress.StateUF) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(_invoice.CompanyFatAddress.StateUF, onlyNumeric: true).ToUpper(), 2, onlyNumeric: true) : string.Empty;
            this.CompanyZipCode = !string.IsNullOrEmpty(_invoice.CompanyFatAddress.ZipCode) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(_invoice.CompanyFatAddress.ZipCode, onlyNumeric: true), 8, false).PadLeft(8, '0') : string.Empty;
            this.CompanyCountryBacenCode = _invoice.CompanyFatAddress.CountryBacenCode > 0 ? StringTools.RemoveSpecialCharacters(NumericTools.FormatLength(_invoice.CompanyFatAddress.CountryBacenCode, 4), specific: true, onlyNumeric: true) : "1058";
            // A phone of "0" counts as missing.
            this.CompanyPhone = !string.IsNullOrEmpty(_invoice.Company.Phone) && _invoice.Company.Phone != "0" ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(_invoice.Company.Phone, onlyNumeric: true), 14, onlyNumeric: false) : string.Empty;
            this.CompanyEmail = !string.IsNullOrEmpty(_invoice.Company.Email) && _invoice.Company.Email != "" ? _invoice.Company.Email : string.Empty;
            // A missing state registration prints as "ISENTO".
            this.CompanyIE = !string.IsNullOrEmpty(_invoice.Company.Ie) ? ValidationTools.FormatIe(_invoice.CompanyFatAddress.StateUF, _invoice.Company.Ie) : "ISENTO";
            var s3Url = ConfigurationTools.GetString(configuration, "S3_CDN_Url", null, true);
            // The logo path is built from the CDN base and the install ID. It is set even if the
            // setting is empty.
            this.urlCompanyLogo = $"{s3Url}/files/{_invoice.InstallID}/profile/logo.png";
        }

        /// <summary>
        /// Sets where the service starts and ends. Explicit IBGE codes on the invoice win.
        /// Otherwise both ends are derived from the company, billing and delivery addresses.
        /// </summary>
        protected virtual void setStartEndProvision()
        {
            if (!string.IsNullOrEmpty(_invoice.StartCityIbgeCode) && !string.IsNullOrEmpty(_invoice.EndCityIbgeCode))
            {
                this.StartCityIbgeCode = StringTools.RemoveSpecialCharacters(_invoice.StartCityIbgeCode, onlyNumeric: true);
                this.StartCity = StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(_invoice.StartCity, onlyNumeric: true), 60, onlyNumeric: true);
                this.StartStateUF = StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(_invoice.StartStateUF, onlyNumeric: true).ToUpper(), 2, onlyNumeric: true);
                this.EndCityIbgeCode = StringTools.RemoveSpecialCharacters(_invoice.EndCityIbgeCode, onlyNumeric: true);
                this.EndCity = StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(_invoice.EndCity, onlyNumeric: true), 60, onlyNumeric: true);
                // The end UF here is cut to 60 characters and not uppercased, unlike the start UF
                // above.
                this.EndStateUF = StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(_invoice.EndStateUF, onlyNumeric: true), 60, onlyNumeric: true);
            }
            else
            {
                PersonInvoiceAddress invoiceAddressStart = new PersonInvoiceAddress();
                PersonInvoiceAddress invoiceAddressEnd = new PersonInvoiceAddress();

                // If the billing or delivery address is marked as the start, that address is the
                // start and the company address is the end. Otherwise the company is the start and
                // the delivery address, or the billing address when there is none, is the end.
                // BillingAddress must not be null here, and DeliveryAddress is read before its
                // null check.
                if (_invoice.BillingAddress.IsProvisionStart.GetValueOrDefault())
                {
                    invoiceAddressStart = _invoice.BillingAddress;
                    invoiceAddressEnd = new PersonInvoiceAddress() { CityIbgeCode = _invoice.CompanyFatAddress.CityIbgeCode, City = _invoice.CompanyFatAddress.City, State = _invoice.CompanyFatAddress.StateUF };
                }
                else if (_invoice.DeliveryAddress.IsProvisionStart.GetValueOrDefault())
                {
                    invoiceAddressStart = _invoice.DeliveryAddress;
                    invoiceAddressEnd = new PersonInvoiceAddress() { CityIbgeCode = _invoice.CompanyFatAddress.CityIbgeCode, City = _invoice.CompanyFatAddress.City, State = _invoice.CompanyFatAddress.StateUF };
                }
                else
                {
                    invoiceAddressStart = new PersonInvoiceAddress() { CityIbgeCode = _invoice.CompanyFatAddress.CityIbgeCode, City = _invoice.CompanyFatAddress.City, State = _invoice.CompanyFatAddress.StateUF };
                    invoiceAddressEnd = _invoice.DeliveryAddress != null ? _invoice.DeliveryAddress : _invoice.BillingAddress;
                }

                this.StartCityIbgeCode = StringTools.RemoveSpecialCharacters(NumericTools.FormatLength(invoiceAddressStart.CityIbgeCode, 7), onlyNumeric: true);
                this.StartCity = !string.IsNullOrEmpty(invoiceAddressStart.City) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(invoiceAddressStart.City, onlyNumeric: true), 60, onlyNumeric: true) : string.Empty;
                this.StartStateUF = !string.IsNullOrEmpty(invoiceAddressStart.State) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(invoiceAddressStart.State, onlyNumeric: true).ToUpper(), 2, onlyNumeric: true) : string.Empty;
                this.EndCityIbgeCode = StringTools.RemoveSpecialCharacters(NumericTools.FormatLength(invoiceAddressEnd.CityIbgeCode, 7), onlyNumeric: true);
                this.EndCity = !string.IsNullOrEmpty(invoiceAddressEnd.City) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(invoiceAddressEnd.City, onlyNumeric: true), 60, onlyNumeric: true) : string.Empty;
                this.EndStateUF = !string.IsNullOrEmpty(invoiceAddressEnd.State) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(invoiceAddressEnd.State, onlyNumeric: true).ToUpper(), 2, onlyNumeric: true) : string.Empty;
            }
        }

        /// <summary>
        /// Fills the recipient from PersonInvoice. Both PersonInvoice and BillingAddress are
        /// required, or all recipient fields stay null.
        /// </summary>
        protected virtual void setRecipient()
        {
            if (_invoice.PersonInvoice == null || _invoice.BillingAddress == null)
            {
                return;
            }

            // A CNPJ that cleans to empty means the CPF is used, padded to 11 digits.
            var iCnpjOucpf = String.IsNullOrEmpty(StringTools.CleanDocument(_invoice.PersonInvoice.Cnpj)) ? _invoice.PersonInvoice.Cpf.PadLeft(11, '0') : _invoice.PersonInvoice.Cnpj.PadLeft(14, '0');
            if (!string.IsNullOrEmpty(StringTools.CleanDocument(iCnpjOucpf)))
            {
                if (ValidationTools.IsCnpj(iCnpjOucpf))
                {
                    this.RecipientCnpjCpf = StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(iCnpjOucpf, onlyNumeric: true), 14, onlyNumeric: true);
                    this.RecipientCnpjCpfFormatted = StringTools.FormatCnpj(this.RecipientCnpjCpf);
                }
                else
                {
                    this.RecipientCnpjCpf = StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(iCnpjOucpf, onlyNumeric: true), 11, onlyNumeric: true);
                    this.RecipientCnpjCpfFormatted = StringTools.FormatCpf(this.RecipientCnpjCpf);
                }
            }

            this.RecipientName = (!_invoice.IsGlobalizedCTe.GetValueOrDefault() || !_invoice.IsMultipleRecipients.GetValueOrDefault()) ? (!string.IsNullOrEmpty(_invoice.PersonInvoice.OfficialName) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(_invoice.PersonInvoice.OfficialName, onlyNumeric: true, replaceAccent: false, lettersNoAccente: false, specialCharacters: "+"), 60, true) : string.Empty) : "DIVERSOS";


            if (this.EnvironmentID != (int)EnumInvoiceIdEnvironment.Production)
            {
                this.RecipientName = "CTE EMITIDO EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL";
            }

            // The delivery address is preferred, and the billing address is used when there is
            // none.
            PersonInvoiceAddress personInvoiceAddress = _invoice.DeliveryAddress ?? _invoice.BillingAddress;

            this.setRecipientAddress(personInvoiceAddress);

            this.RecipientPhone = string.Empty;

            // Phones of 5 characters or fewer are dropped.
            if (!string.IsNullOrEmpty(_invoice.PersonInvoice.Phone) && _invoice.PersonInvoice.Phone.Length > 5)
            {
                this.RecipientPhone = StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(_invoice.PersonInvoice.Phone, onlyNumeric: true), 14, onlyNumeric: false);
            }

            // A missing contributor type defaults to 3. Type 2 keeps 2 with no IE. Any other type
            // becomes 1 when a formatted IE exists and 9 when it does not, so the stored type is
            // always 1, 2 or 9.
            this.RecipientIcmsType = _invoice.PersonInvoice.IcmsContributorTypeID ?? 3;
            if (this.RecipientIcmsType == (int)EnumInvoiceRecipientIcmsType.TaxpayerExempt)
            {
                this.RecipientIcms = string.Empty;
            }
            else
            {
                // The IE is formatted with RecipientStateUF, so setRecipientAddress must run
                // first.
                this.RecipientIcms = string.IsNullOrEmpty(_invoice.PersonInvoice.Ie) || ValidationTools.IsIeIsento(_invoice.PersonInvoice.Ie) ? string.Empty : ValidationTools.FormatIe(this.RecipientStateUF, _invoice.PersonInvoice.Ie);
                if (!string.IsNullOrEmpty(this.RecipientIcms))
                {
                    this.RecipientIcmsType = (int)EnumInvoiceRecipientIcmsType.Taxpayer;
                }
                else
                {
                    this.RecipientIcmsType = (int)EnumInvoiceRecipientIcmsType.NonTaxpayerIndividual;
                }
            }

            this.RecipientEmail = _invoice.PersonInvoice.Email ?? string.Empty;
        }

        private void setRecipientAddress(PersonInvoiceAddress invoiceAddress)
        {
            this.RecipientStreetAddress = !string.IsNullOrEmpty(invoiceAddress.Address) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(invoiceAddress.Address, onlyNumeric: true), 60, true) : string.Empty;
            this.RecipientNumberAddress = (!string.IsNullOrEmpty(StringTools.RemoveSpecialCharacters(invoiceAddress.Number, onlyNumeric: true))) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(invoiceAddress.Number, onlyNumeric: true), 60, true) : "SN";
            this.RecipientComplementAddress = !string.IsNullOrEmpty(invoiceAddress.Complement) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(invoiceAddress.Complement, onlyNumeric: true), 60, true) : string.Empty;
            this.RecipientQuarter = !string.IsNullOrEmpty(invoiceAddress.District) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(invoiceAddress.District, onlyNumeric: true), 60, true) : string.Empty;
            this.RecipientCityIbgeCode = StringTools.RemoveSpecialCharacters(NumericTools.FormatLength(invoiceAddress.CityIbgeCode, 7), onlyNumeric: true);
            this.RecipientCity = !string.IsNullOrEmpty(invoiceAddress.City) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(invoiceAddress.City, onlyNumeric: true), 60, true) : string.Empty;
            this.RecipientStateUF = !string.IsNullOrEmpty(invoiceAddress.State) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(invoiceAddress.State, onlyNumeric: true).ToUpper(), 2, true) : string.Empty;
            this.RecipientZipCode = !string.IsNullOrEmpty(invoiceAddress.Zipcode) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(invoiceAddress.Zipcode, onlyNumeric: true), 8, false).PadLeft(8, '0') : string.Empty;
            this.RecipientCountryBacenCode = invoiceAddress.CountryBacenCode > 0 ? StringTools.RemoveSpecialCharacters(NumericTools.FormatLength(invoiceAddress.CountryBacenCode, 4), specific: true, onlyNumeric: true) : "1058";
        }

        /// <summary>
        /// Setando o Tomador de acordo com a a tipo
        /// </summary>
        protected virtual void setTaken()
        {
            if (_invoice.InvoiceCarrier == null)
            {
                this.TakenType = "3";
            }

            // The payer type starts as the invoice's payer ID. The checks at the end can replace
            // it.
            this.TakenType = _invoice.TakenInvoiceID.ToString();
            switch (_invoice.InvoiceCarrier.ShippingTypeID)
            {
                #region CIF

                // With CIF freight, payer ID 1 takes consignor data. Each field falls back to the
                // company when the consignor value is null, which happens when setConsignor
                // returned early.
                case 79: //CIF
                    if (_invoice.TakenInvoiceID == 1) // Tomador Consignador
                    {
                        this.TakenCnpjCpf = this.ConsignorCNPJ ?? this.ConsignorCPF ?? this.CompanyCnpj;
                        this.TakenCnpjCpfFormatted = this.ConsignorCPFCNPJ ?? this.CompanyCnpjFormatted;
                        this.TakenName = this.ConsignorOfficialName ?? this.CompanyName;
                        this.TakenStreetAddress = this.ConsignorStreet ?? this.CompanyStreetAddress;
                        this.TakenNumberAddress = this.ConsignorNumber ?? this.CompanyNumberAddress;
                        this.TakenComplementAddress = this.ConsignorComplement ?? this.CompanyComplementAddress;
                        this.TakenQuarter = this.ConsignorNeighbor ?? this.CompanyQuarter;
                        this.TakenCityIbgeCode = this.ConsignorCityIbgeCode ?? this.CompanyCityIbgeCode;
                        this.TakenCity = this.ConsignorCity ?? this.CompanyCity;
                        this.TakenStateUF = this.ConsignorUF ?? this.CompanyStateUF;
                        this.TakenZipCode = this.ConsignorZipcode ?? this.CompanyZipCode;
                        this.TakenCountryBacenCode = this.ConsignorCountryIbgeCode ?? this.CompanyCountryBacenCode;
                        this.TakenPhone = this.ConsignorPhone ?? this.CompanyPhone;
                        // A consignor type of 0 (never set) becomes 1.
                        this.TakenIcmsType = this.ConsignorIcmsType > 0 ? this.ConsignorIcmsType : 1;
                        this.TakenIcms = this.ConsignorIE ?? this.CompanyIE;
                        this.TakenEmail = this.ConsignorEmail ?? this.CompanyEmail;
                    }
                    else // Tomador Emitente
                    {
                        this.TakenCnpjCpf = this.CompanyCnpj;
                        this.TakenCnpjCpfFormatted = this.CompanyCnpjFormatted;
                        this.TakenName = this.CompanyName;
                        this.TakenStreetAddress = this.CompanyStreetAddress;
                        this.TakenNumberAddress = this.CompanyNumberAddress;
                        this.TakenComplementAddress = this.CompanyComplementAddress;
                        this.TakenQuarter = this.CompanyQuarter;
                        this.TakenCityIbgeCode = this.CompanyCityIbgeCode;
                        this.TakenCity = this.CompanyCity;
                        this.TakenStateUF = this.CompanyStateUF;
                        this.TakenZipCode = this.CompanyZipCode;
                        this.TakenCountryBacenCode = this.CompanyCountryBacenCode;
                        this.TakenPhone = this.CompanyPhone;
                        // Payer ID 0 gives ICMS type 9. Every other non-consignor ID gives 1.
                        this.TakenIcmsType = _invoice.TakenInvoiceID == 0 ? 9 : 1;
                        this.TakenIcms = this.CompanyIE;
                        this.TakenEmail = this.CompanyEmail;
                    }

                    break;

                #endregion

                #region FOB

                case 80: //FOB
                    if (_invoice.TakenInvoiceID == 1) // Tomador Consignador
                    {
                        // With FOB freight, consignor fields fall back to the recipient.
                        this.TakenCnpjCpf = this.ConsignorCNPJ ?? this.ConsignorCPF ?? this.RecipientCnpjCpf;
                        this.TakenCnpjCpfFormatted = this.ConsignorCPFCNPJ ?? this.RecipientCnpjCpfFormatted;
                        this.TakenName = this.ConsignorOfficialName ?? this.RecipientName;
                        this.TakenStreetAddress = this.ConsignorStreet ?? this.RecipientStreetAddress;
                        this.TakenNumberAddress = this.ConsignorNumber ?? this.RecipientNumberAddress;
                        this.TakenComplementAddress = this.ConsignorComplement ?? this.RecipientComplementAddress;
                        this.TakenQuarter = this.ConsignorNeighbor ?? this.RecipientQuarter;
                        this.TakenCityIbgeCode = this.ConsignorCityIbgeCode ?? this.RecipientCityIbgeCode;
                        this.TakenCity = this.ConsignorCity ?? this.RecipientCity;
                        this.TakenStateUF = this.ConsignorUF ?? this.RecipientStateUF;
                        this.TakenZipCode = this.ConsignorZipcode ?? this.RecipientZipCode;
                        this.TakenCountryBacenCode = this.ConsignorCountryIbgeCode ?? this.RecipientCountryBacenCode;
                        this.TakenPhone = this.ConsignorPhone ?? this.RecipientPhone;
                        this.TakenIcmsType = this.ConsignorIcmsType > 0 ? this.ConsignorIcmsType : this.RecipientIcmsType;
                        this.TakenIcms = this.ConsignorIE ?? this.RecipientIcms;
                        this.TakenEmail = this.ConsignorEmail ?? this.RecipientEmail;
                    }
                    else // Tomador Recebedor
                    {
                        this.TakenCnpjCpf = this.RecipientCnpjCpf;
                        this.TakenCnpjCpfFormatted = this.RecipientCnpjCpfFormatted;
                        this.TakenName = this.RecipientName;
                        this.TakenStreetAddress = this.RecipientStreetAddress;
                        this.TakenNumberAddress = this.RecipientNumberAddress;
                        this.TakenComplementAddress = this.RecipientComplementAddress;
                        this.TakenQuarter = this.RecipientQuarter;
                        this.TakenCityIbgeCode = this.RecipientCityIbgeCode;
                        this.TakenCity = this.RecipientCity;
                        this.TakenStateUF = this.RecipientStateUF;
                        this.TakenZipCode = this.RecipientZipCode;
                        this.TakenCountryBacenCode = this.RecipientCountryBacenCode;
                        this.TakenPhone = this.RecipientPhone;
                        // The ICMS type still prefers the consignor's type when one was set, even
                        // though the other fields come from the recipient.
                        this.TakenIcmsType = this.ConsignorIcmsType > 0 ? this.ConsignorIcmsType : this.RecipientIcmsType;
                        this.TakenIcms = this.RecipientIcms;
                        this.TakenEmail = this.RecipientEmail;
                    }

                    break;

                #endregion

                #region SemFrete

                // Without freight, the recipient is the payer. Phone and email are not copied here
                // and keep their earlier values.
                case 81: //SemFrete
                    this.TakenCnpjCpf = this.RecipientCnpjCpf;
                    this.TakenName = this.RecipientName;
                    this.TakenStreetAddress = this.RecipientStreetAddress;
                    this.TakenNumberAddress = this.RecipientNumberAddress;
                    this.TakenQuarter = this.RecipientQuarter;
                    this.TakenCityIbgeCode = this.RecipientCityIbgeCode;
                    this.TakenCity = this.RecipientCity;
                    this.TakenStateUF = this.RecipientStateUF;
                    this.TakenZipCode = this.RecipientZipCode;
                    this.TakenIcmsType = this.RecipientIcmsType;
                    this.TakenIcms = this.RecipientIcms;
                    this.TakenComplementAddress = this.RecipientComplementAddress;
                    this.TakenCountryBacenCode = this.RecipientCountryBacenCode;
                    this.TakenCnpjCpfFormatted = this.RecipientCnpjCpfFormatted;
                    break;

                #endregion

                default:
                    this.TakenCnpjCpf = this.RecipientCnpjCpf;
                    this.TakenCnpjCpfFormatted = this.RecipientCnpjCpfFormatted;
                    this.TakenName = this.RecipientName;
                    this.TakenStreetAddress = this.RecipientStreetAddress;
                    this.TakenNumberAddress = this.RecipientNumberAddress;
                    this.TakenComplementAddress = this.RecipientComplementAddress;
                    this.TakenQuarter = this.RecipientQuarter;
                    this.TakenCityIbgeCode = this.RecipientCityIbgeCode;
                    this.TakenCity = this.RecipientCity;
                    this.TakenStateUF = this.RecipientStateUF;
                    this.TakenZipCode = this.RecipientZipCode;
                    this.TakenCountryBacenCode = this.RecipientCountryBacenCode;
                    this.TakenPhone = this.RecipientPhone;
                    this.TakenIcmsType = this.RecipientIcmsType;
                    this.TakenIcms = this.RecipientIcms;
                    this.TakenEmail = this.RecipientEmail;
                    break;
            }

            // The order is a precedence rule: multiple recipients beat multiple senders, which
            // beat subcontracting.
            if (_invoice.IsMultipleRecipients.GetValueOrDefault())
            {
                this.TakenType = "0"; // Diversos 
            }
            else if (_invoice.IsMultipleSenders.GetValueOrDefault())
            {
                this.TakenType = "3"; // Diversos 
            }
            else if (_invoice.IsSubcontractCTe.GetValueOrDefault())
            {
                this.TakenType = "1"; // Tomador Consignador 
            }
        }

        /// <summary>
        /// Setando os dados do Consignador
        /// </summary>
        protected void setConsignor()
        {
            if (!_invoice.IsSubcontractCTe.HasValue || !_invoice.IsSubcontractCTe.Value)
            {
                return;
            }

            // A CNPJ fills ConsignorCNPJ. Otherwise the CPF fills ConsignorCPF. ConsignorCPFCNPJ
            // always holds the formatted form of whichever was set.
            if (!string.IsNullOrEmpty(StringTools.CleanDocument(_invoice.ConsignorInvoice.Cnpj)))
            {
                if (ValidationTools.IsCnpj(_invoice.ConsignorInvoice.Cnpj))
                {
                    this.ConsignorCNPJ = StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(_invoice.ConsignorInvoice.Cnpj, onlyNumeric: true), 14, onlyNumeric: true);
                    this.ConsignorCPFCNPJ = StringTools.FormatCnpj(this.ConsignorCNPJ);
                }
                else
                {
                    this.ConsignorCPF = StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(_invoice.ConsignorInvoice.Cpf, onlyNumeric: true), 11, onlyNumeric: true);
                    this.ConsignorCPFCNPJ = StringTools.FormatCpf(this.ConsignorCPF);
                }
            }

            // ConsignorInvoice and ConsignorAddress must not be null here. Several lines read them
            // without null checks.
            this.ConsignorIE = (string.IsNullOrEmpty(_invoice.ConsignorInvoice.Ie) || ValidationTools.IsIeIsento(_invoice.ConsignorInvoice.Ie)) ? string.Empty : ValidationTools.FormatIe(_invoice.ConsignorAddress.State, _invoice.ConsignorInvoice.Ie);
            this.ConsignorOfficialName = (this.EnvironmentID == (int)EnumInvoiceIdEnvironment.Production) ? (!string.IsNullOrEmpty(_invoice.PersonInvoice.OfficialName) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(_invoice.ConsignorInvoice.OfficialName, onlyNumeric: true, replaceAccent: false, lettersNoAccente: false, specialCharacters: "+"), 60, true) : string.Empty) : "CTE EMITIDO EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL";
            this.ConsignorStreet = (!string.IsNullOrEmpty(_invoice.ConsignorAddress?.Address)) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(_invoice.ConsignorAddress.Address, onlyNumeric: true), 60, true) : string.Empty;
            this.ConsignorNumber = (!string.IsNullOrEmpty(StringTools.RemoveSpecialCharacters(_invoice.ConsignorAddress?.Number, onlyNumeric: true))) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(_invoice.ConsignorAddress.Number, onlyNumeric: true), 60, true) : "SN";
            this.ConsignorComplement = (!string.IsNullOrEmpty(_invoice.ConsignorAddress?.Complement)) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(_invoice.ConsignorAddress.Complement, onlyNumeric: true), 60, true) : string.Empty;
            this.ConsignorNeighbor = (!string.IsNullOrEmpty(_invoice.ConsignorAddress?.District)) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(_invoice.ConsignorAddress.District, onlyNumeric: true), 60, true) : string.Empty;
            this.ConsignorCityIbgeCode = StringTools.RemoveSpecialCharacters(NumericTools.FormatLength(_invoice.ConsignorAddress.CityIbgeCode, 7), onlyNumeric: true);
            this.ConsignorCity = (!string.IsNullOrEmpty(_invoice.ConsignorAddress?.City)) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(_invoice.ConsignorAddress.City, onlyNumeric: true), 60, true) : string.Empty;
            this.ConsignorZipcode = (!string.IsNullOrEmpty(_invoice.ConsignorAddress?.Zipcode)) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(_invoice.ConsignorAddress.Zipcode, onlyNumeric: true), 8, false).PadLeft(8, '0') : string.Empty;
            this.ConsignorUF = (!string.IsNullOrEmpty(_invoice.ConsignorAddress?.State)) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(_invoice.ConsignorAddress.State, onlyNumeric: true).ToUpper(), 2, true) : string.Empty;
            this.ConsignorPhone = !string.IsNullOrEmpty(_invoice.ConsignorInvoice.Phone) ? StringTools.RemoveSpecialCharacters(_invoice.ConsignorInvoice.Phone, onlyNumeric: true) : string.Empty;
            this.ConsignorCountryIbgeCode = _invoice.ConsignorAddress?.CountryBacenCode > 0 ? StringTools.RemoveSpecialCharacters(NumericTools.FormatLength(_invoice.ConsignorAddress.CountryBacenCode, 4), specific: true, onlyNumeric: true) : "1058";
            this.ConsignorCountry = StringTools.FormatMaxLength(_invoice.ConsignorAddress.Country, 60);
            // Same rule as for the recipient: a missing type defaults to 3. Type 2 keeps an empty
            // IE. Other types end as 1 with an IE or 9 without.
            this.ConsignorIcmsType = _invoice.ConsignorInvoice.IcmsContributorTypeID ?? 3;

            if (this.ConsignorIcmsType == 2)
            {
                this.ConsignorIcms = string.Empty;
            }
            else
            {
                this.ConsignorIcms = (string.IsNullOrEmpty(_invoice.ConsignorInvoice.Ie) || ValidationTools.IsIeIsento(_invoice.ConsignorInvoice.Ie)) ? string.Empty : ValidationTools.FormatIe(this.ConsignorUF, _invoice.ConsignorInvoice.Ie);

                if (!string.IsNullOrEmpty(ConsignorIcms))
                {
                    this.ConsignorIcmsType = 1;
                }
                else
                {
                    this.ConsignorIcmsType = 9;
                }
            }
        }

        /// <summary>
        /// Calculando os impostos totalizados Aqui e Setando
        /// </summary>
        protected virtual void setTax()
        {
            // CTe não há agrupador de impostos, somente para possível exibição no DANFE
            this.IcmsTotvNF = _invoice.Shipping.FormatDecimalEN(15, 2);

            // Aqui está sendo definido o que vai sair no DANFE totalizadores, pois, tem que ser o agrupado por CFOP com ST ou não ST, e por 
            // a sigla de STsemST para saber se vai ter notas com ST e sem ST

            var icms = getListIcms();
            // Both lists hold one ICMS tax per item, or null when an item has none.
            var icmsSt = getListIcmsSt();

            if (icms != null && icms.Count > 0)
            {
                foreach (var item in icms)
                {
                    // A non-ST item that also carries an ST base adds an extra ST entry built from
                    // its ST base, ST tax and ST rate.
                    if (item != null && item.BcST != null)
                    {
                        InvoiceItemTax invoiceTax = new InvoiceItemTax();
                        invoiceTax.Bc = item.BcST;
                        invoiceTax.Tax = item.SubstituteTax;
                        invoiceTax.Aliq = item.AliquoteSubstitution;
                        icmsSt.Add(invoiceTax);
                    }
                };

                #region Organizar CFOPs para DANFE
                
                // The index i advances only when nothing is removed. A removal shifts the next
                // entry into slot i, so each of the original len entries is visited once.
                var i = 0;
                var len = icmsSt.Count;
                var newList = new List<InvoiceItemTax>(); //inicializa nova lista, para reorganizar valores de CFOP 
                var cfopReorganized = false;

                for (int n = 0; n < len; n++) //varre a lista comparando valores de
                {
                    InvoiceItemTax item = icmsSt[i];
                    // An ST entry with a normal base moves to the ICMS list. If it also has an ST
                    // base, it is kept aside in newList.
                    if (item.Bc != null && item.Bc > 0)
                    {
                        icmsSt.Remove(item);
                        icms.Add(item);

                        if (item.BcST != null && item.BcST > 0)
                        {
                            cfopReorganized = true;
                            newList.Add(item);
                            icmsSt.Remove(item);
                            continue;
                        }
                        else
                        {
                            icmsSt.Remove(item);
                            continue;
                        }
                    }
                    i++;
                }

                // When any entry was kept aside, the ST list becomes just those entries. Entries
                // with neither base are dropped.
                if (cfopReorganized)
                {
                    icmsSt = newList;
                }

                if (_invoice.Items == null) { return; }

                i = 0;
                len = icmsSt.Count;

                // Replaces each entry that has an ST base with a new entry carrying only the ST
                // values, appended at the end. Because len is fixed, the appended entries are not
                // revisited.
                for (int n = 0; n < len; n++)
                {
                    InvoiceItemTax item = icmsSt[i];
                    if (item.BcST != null && item.BcST > 0)
                    {
                        icmsSt.Remove(item);
                        InvoiceItemTax invoiceTax = new InvoiceItemTax();
                        invoiceTax.Bc = item.BcST;
                        invoiceTax.Tax = item.SubstituteTax;
                        invoiceTax.Aliq = item.AliquoteSubstitution;
                        icmsSt.Add(invoiceTax);
                        continue;
                    }
                    i++;
                }
                
                #endregion

                var invoiceTaxWRedBC = icms.Where(c => c != null).FirstOrDefault(c => c.ReductionPercentual != null);

                // The reduction shown is the first one found, or 0.00 when there is none.
                this.pRedBC = (invoiceTaxWRedBC?.ReductionPercentual).GetValueOrDefault().FormatDecimalEN(15, 2);
                this.IcmsTotvBC = icms.Where(c => c != null && c.Bc != null).Sum(c => c.Bc.GetValueOrDefault()).FormatDecimalEN(15, 2);
                this.IcmsTotvICMS = icms.Where(c => c != null && c.Tax != null).Sum(c => c.Tax.GetValueOrDefault()).FormatDecimalEN(15, 2);
                // Rates are summed, not averaged. For example, two items at 12 give "24.00".
                this.IcmsTotvAliq = icms.Where(c => c != null && c.Aliq != null).Sum(c => c.Aliq.GetValueOrDefault()).FormatDecimalEN(15, 2);
                this.IcmsTotvBCST = icmsSt.Where(c => c != null && c.Bc != null).Sum(c => c.Bc.GetValueOrDefault()).FormatDecimalEN(15, 2);

                this.icmsTotvST = icmsSt.Where(c => c != null && c.Tax != null).Sum(c => c.Tax.GetValueOrDefault());

                this.IcmsTotvST = icmsTotvST.FormatDecimalEN(15, 2);

                // With no ST entries left, the carrier's ST registration is cleared so it is not
                // printed.
                if (icmsSt == null || icmsSt.Count == 0)
                {
                    this.TransportIEST = string.Empty;
                }
            }
        }

        /// <summary>
        /// Builds the ICMS group for one item and records its CST in IcmsCst. The last item
        /// processed decides the final value.
        /// </summary>
        private List<object> getListTax(InvoiceItem item)
        {
            List<object> ListTax = new List<object>();
            InvoiceItemTax icms = item.InvoiceItemTaxList.FirstOrDefault(x => x.TaxTributeID == (int)EnumTaxTribute.ICMS);//Tipo 1 é de ICMS

            // CRT "1" or "4" always produces the Simples Nacional group, whatever the item's tax
            // is.
            if (this.TransportCRT == "1" || this.TransportCRT == "4")
            {
                ListTax.Add(new { ICMS = "ICMS", ICMSSN = "ICMSSN", ICMS_CST = "SN", pICMSSN = 1 });
                this.IcmsCst = "SN";
                return ListTax;
            }
            else if (_invoice.InvoiceCarrier.State != _invoice.CompanyFatAddress.StateUF)
            {
                ListTax.Add(new { ICMS = "ICMS", ICMSOutraUF = "ICMSOutraUF", CST = icms.Cst.GetValueOrDefault(0).FormatLength(2), vBCOutraUF = icms.Bc.GetValueOrDefault(0.0).FormatDecimalEN(15, 2), pRedBCOutraUF = icms.ReductionPercentual.GetValueOrDefault(0.0) > 0 ? icms.ReductionPercentual.GetValueOrDefault(0.0).FormatDecimalEN(15, 2) : string.Empty, pICMSOutraUF = icms.Aliq.GetValueOrDefault(0.0).FormatDecimalEN(15, 2), vICMSOutraUF = icms.Tax.GetValueOrDefault(0.0).FormatDecimalEN(15, 2) });
                this.IcmsCst = icms.Cst.GetValueOrDefault(0).FormatLength(2);
                return ListTax;
            }
            else if (icms != null)
            {
                // CSTs 40 and 41 share the ICMS45 group. A CST outside 00, 90, 40, 41 and 51 adds
                // no group, but IcmsCst is still set.
                switch (icms.Cst)
                {
                    case 00:
                        ListTax.Add(new { ICMS = "ICMS", ICMS00 = "ICMS00", CST = icms.Cst.GetValueOrDefault(0).FormatLength(2), vBC = icms.Bc.GetValueOrDefault(0.0).FormatDecimalEN(15, 2), pICMS = icms.Aliq.GetValueOrDefault(0.0).FormatDecimalEN(5, 2), vICMS = icms.Tax.GetValueOrDefault(0.0).FormatDecimalEN(15, 2) });
                        break;
                    //090
                    case 90:
                        ListTax.Add(new { ICMS = "ICMS", ICMS90 = "ICMS90", CST = icms.Cst.GetValueOrDefault(0).FormatLength(2), pRedBC = icms.ReductionPercentual.GetValueOrDefault(0.0) > 0 ? icms.ReductionPercentual.GetValueOrDefault(0.0).FormatDecimalEN(15, 2) : string.Empty, vBC = icms.Bc.GetValueOrDefault(0.0).FormatDecimalEN(15, 2), pICMS = icms.Aliq.GetValueOrDefault(0.0).FormatDecimalEN(5, 2), vICMS = icms.Tax.GetValueOrDefault(0.0).FormatDecimalEN(15, 2), vCred = icms.IcmsCred.GetValueOrDefault(0.0).FormatDecimalEN(15, 2) });
                        break;
                    //040
                    case 40:
                        ListTax.Add(new { ICMS = "ICMS", ICMS45 = "ICMS45", CST = icms.Cst.GetValueOrDefault(0).FormatLength(2) });
                        break;
                    //041
                    case 41:
                        ListTax.Add(new { ICMS = "ICMS", ICMS45 = "ICMS45", CST = icms.Cst.GetValueOrDefault(0).FormatLength(2) });
                        break;
                    //051
                    case 51:
                        ListTax.Add(new { ICMS = "ICMS", ICMS51 = "ICMS51", CST = icms.Cst.GetValueOrDefault(0).FormatLength(2) });
                        break;
                }

                this.IcmsCst = icms.Cst.GetValueOrDefault(0).FormatLength(2);

            }

            return ListTax;
        }

        /// <summary>
        /// Setando as informações dos itens para exibição em grid na danfe
        /// </summary>
        protected virtual void setItem()
        {
            List<object> items = new List<object>();

            if (_invoice.Items == null || _invoice.Items.Count == 0)
            {
                return;
            }

            this.TotvProd = 0.0;
            this.VolumeValue = _invoice.InvoiceCarrier.VolumeValue;
            // The unit defaults to "03" when no measure type is given.
            this.VolumeUnitCode = "03"; //03 (Unidade) por padrão é a unidade de medida da carga

            this.CubicMeters = 0.0.FormatDecimalEN(15, 4);
            this.VolumeAmountUnit = 0.0.FormatDecimalEN(15, 4);
            this.GrossWeight = 0.0.FormatDecimalEN(15, 4);

            if (_invoice.InvoiceCarrier.MeasureTypeID != null)
            {
                switch (_invoice.InvoiceCarrier.MeasureTypeID)
                {
                    // Measure types 1 to 6 map to unit codes "00" to "05". Type 3 is multiplied by
                    // 1000, so 2.5 becomes 2500.0000 gross weight.
                    case 1: this.VolumeUnitCode = "00"; this.CubicMeters = _invoice.InvoiceCarrier.VolumeAmount.GetValueOrDefault().ToString(); break;
                    case 2: this.VolumeUnitCode = "01"; this.GrossWeight = _invoice.InvoiceCarrier.VolumeAmount.GetValueOrDefault().FormatDecimalEN(15, 4); break;
                    case 3: this.VolumeUnitCode = "02"; this.GrossWeight = (_invoice.InvoiceCarrier.VolumeAmount.GetValueOrDefault() * 1000).FormatDecimalEN(15, 4); break;
                    case 4: this.VolumeUnitCode = "03"; this.VolumeAmountUnit = _invoice.InvoiceCarrier.VolumeAmount.GetValueOrDefault().ToString(); break;
                    case 5: this.VolumeUnitCode = "04"; this.GrossWeight = _invoice.InvoiceCarrier.VolumeAmount.GetValueOrDefault().FormatDecimalEN(15, 4); break;
                    case 6: this.VolumeUnitCode = "05"; break;
                    // An unknown measure type returns here, so volume type, weights,
                    // ItemsFormatted and TotCarga stay unset.
                    default: this.VolumeUnitCode = "03"; this.VolumeAmountUnit = _invoice.InvoiceCarrier.VolumeAmount.GetValueOrDefault().ToString(); return;
                }
            }

            this.VolumeType = (string.IsNullOrEmpty(_invoice.InvoiceCarrier.VolumeType) ? "UNIDADE" : StringTools.FormatMaxLength(_invoice.InvoiceCarrier.VolumeType, 20));
            this.VolumeNumber = _invoice.InvoiceCarrier.VolumeNumber;
            this.VolumeMark = _invoice.InvoiceCarrier.VolumeMark;
            this.VolumeAmount = _invoice.InvoiceCarrier.VolumeAmount.GetValueOrDefault().FormatDecimalEN(15, 4);

            // Net weight is empty unless it is positive.
            if (string.IsNullOrEmpty(this.NetWeight))
                this.NetWeight =
                    (_invoice.InvoiceCarrier.NetWeight.HasValue &&
                    _invoice.InvoiceCarrier.NetWeight.GetValueOrDefault() > 0)
                    ? _invoice.InvoiceCarrier.NetWeight.HasValue ?
                    _invoice.InvoiceCarrier.NetWeight.GetValueOrDefault().FormatDecimalEN(15, 4) :
                    null :
                    string.Empty;

            // GrossWeight was already set to "0.0000" or to a measured value above, so the
            // carrier's gross weight is used only if that string is empty.
            if (string.IsNullOrEmpty(this.GrossWeight))
                this.GrossWeight =
                    (_invoice.InvoiceCarrier.GrossWeight.HasValue &&
                    _invoice.InvoiceCarrier.GrossWeight.GetValueOrDefault() > 0)
                    ? _invoice.InvoiceCarrier.GrossWeight.HasValue ?
                    _invoice.InvoiceCarrier.GrossWeight.GetValueOrDefault().FormatDecimalEN(15, 4) :
                    null :
                    string.Empty;

            foreach (var item in _invoice.Items)
            {
                // TotCarga is the sum of the item totals, for example 100 + 50.5 gives "150.50".
                // The description keeps the name of the last item.
                this.TotvProd += item.Total;
                this.MainProductDescription = item.Name ?? item.Item.Name;

                List<object> ListTax = getListTax(item);

                var obj = new
                {
                    icms = ListTax
                };
                items.Add(obj);

            }
            ItemsFormatted = items;
            this.TotCarga = this.TotvProd.FormatDecimalEN(15, 2);
        }

        /// <summary>
        /// Cleans the free text. The formatted version is cut to 4500 characters, has page breaks
        /// turned into spaces, and is trimmed.
        /// </summary>
        protected virtual void setAdditionalInformation()
        {
            if (_invoice.Items == null)
            {
                return;
            }

            string strAdditionalInformation = !string.IsNullOrEmpty(_invoice.AdditionalInformation) ? StringTools.RemoveSpecialCharacters(_invoice.AdditionalInformation, false, true, true, true, "$,.:;\\/\"´'!@#$%&*()\\-+_=?^º¹²³") : string.Empty;

            this.AdditionalInformation = strAdditionalInformation;

            string resultCstGroupFormatted4 = string.Empty;
            this.AdditionalInformationFormatted = StringTools.RemoveSpecialCharacters(StringTools.RemovePageBreak(StringTools.FormatMaxLength(this.AdditionalInformation, 4500, true) + resultCstGroupFormatted4, " ").Trim(), false, true, false, false, "%.$,;:");

            this.IsOwnIssuer = _invoice.IsOwnIssuer;
        }

        protected virtual void setProtocol()
        {
            // Without a protocol the placeholder "[SEMVALIDADE]" is shown, and the protocol date
            // stays empty unless the protocol XML link also exists. The date shown is the issue
            // date.
            this.Protocol = _invoice.Protocol ?? "[SEMVALIDADE]";
            this.ProtocolDate = !string.IsNullOrEmpty(_invoice.Protocol) && !string.IsNullOrEmpty(_invoice.ProtocolXmlUrl) ? _invoice.IssueDate.GetValueOrDefault().ToString("dd/MM/yyyy HH:mm:ss") : string.Empty;
        }

        /// <summary>
        /// Builds the list of documents allowed to download the document. It holds the configured
        /// document (skipped for one fixed recipient document), a fixed document added when
        /// StateUFCode is 29, and the invoice's own entries reduced to digits. Duplicates are not
        /// removed.
        /// </summary>
        private void setAllowedDownloadList()
        {
            this.InvoiceDownloadAllowedList = new List<object>();
            string strAllowDocument = ConfigurationTools.GetString(this.configuration, "DOCUMENT_ALLOWED", null, false);
            if (!string.IsNullOrEmpty(strAllowDocument) && this.RecipientCnpjCpf != "13998916000124")
            {
                this.InvoiceDownloadAllowedList.Add(new FiscalInvoiceDownloadAllowed() { DocumentAllowed = strAllowDocument });
            }
            if (this.StateUFCode == 29)
            {
                this.InvoiceDownloadAllowedList.Add(new FiscalInvoiceDownloadAllowed() { DocumentAllowed = "13937073000156" });
            }

            if (_invoice.InvoiceDownloadAllowedList != null)
            {
                foreach (var item in _invoice.InvoiceDownloadAllowedList)
                {
                    if (item != null)
                    {
                        this.InvoiceDownloadAllowedList.Add(new FiscalInvoiceDownloadAllowed() { DocumentAllowed = StringTools.RemoveSpecialCharacters(item.DocumentAllowed, onlyNumeric: true) });
                    }
                }
            }
        }

        /// <summary>
        /// A QR link is produced only for a CTe with a provider. Without provider config, the link
        /// is empty.
        /// </summary>
        protected virtual void setQRCode()
        {
            if (_invoice.InvoiceModel != RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal.EnumInvoiceModel.CTe || _invoice.provider == null) { return; }

            // The link carries the access key and the environment, so Danfe must already be set.
            this.urlQRCodeForm = _invoice.provider.config != null ? $"{_invoice.provider.config.urlQRCodeForm}?chCTe={this.Danfe}&tpAmb={this.EnvironmentID}" : string.Empty;
        }

        /// <summary>
        /// Configura os dados do responsável técnico
        /// </summary>
        protected virtual void setTechnicalRepresentative()
        {
            this.TechnicalRepresentativeDocument = RalsaZo.InvoiceIssuer.Utility.Tools.ConfigurationTools.GetString(configuration, "TECHNICAL_REPRESENTATIVE_DOCUMENT", null, true);
            this.TechnicalRepresentativeName = RalsaZo.InvoiceIssuer.Utility.Tools.ConfigurationTools.GetString(configuration, "TECHNICAL_REPRESENTATIVE_NAME", null, true);
            this.TechnicalRepresentativeEmail = RalsaZo.InvoiceIssuer.Utility.Tools.ConfigurationTools.GetString(configuration, "TECHNICAL_REPRESENTATIVE_EMAIL", null, true);
            this.TechnicalRepresentativePhone = RalsaZo.InvoiceIssuer.Utility.Tools.ConfigurationTools.GetString(configuration, "TECHNICAL_REPRESENTATIVE_PHONE", null, true);
        }

        /// <summary>
        /// Returns the ICMS tax (tribute 1) of each item not marked as ST. An item without one adds
        /// null.
        /// </summary>
        private List<InvoiceItemTax> getListIcms()
        {
            if (_invoice.Items == null)
            {
                return null;
            }

            List<InvoiceItemTax> icms = new List<InvoiceItemTax>();
            _invoice.Items.Where(x => !x.IsCfopST).ToList().ForEach(x =>
            {
                icms.Add(x.InvoiceItemTaxList.FirstOrDefault(y => y.TaxTributeID == (int)EnumTaxTribute.ICMS));
            });
            return icms;
        }

        /// <summary>
        /// Same as getListIcms, for items marked as ST.
        /// </summary>
        private List<InvoiceItemTax> getListIcmsSt()
        {
            if (_invoice.Items == null)
            {
                return null;
            }

            List<InvoiceItemTax> icms = new List<InvoiceItemTax>();

            _invoice.Items.Where(x => x.IsCfopST).ToList().ForEach(x =>
            {
                icms.Add(x.InvoiceItemTaxList.FirstOrDefault(y => y.TaxTributeID == (int)EnumTaxTribute.ICMS));
            });

            return icms;
        }

        /// <summary>
        /// Normalizes the documents before any step reads them, and turns line breaks in item names
        /// into spaces. InvoiceCarrier, Company and PersonInvoice must not be null, because the
        /// assignments dereference them.
        /// </summary>
        private void FixDocument()
        {
            _invoice.InvoiceCarrier.CnpjCpf = DocumentValidation.FixCnpjCpf(_invoice.InvoiceCarrier?.CnpjCpf);
            _invoice.Company.Cnpj = DocumentValidation.FixCnpjCpf(_invoice.Company.Cnpj);
            _invoice.PersonInvoice.Cnpj = DocumentValidation.FixCnpjCpf(_invoice.PersonInvoice?.Cnpj);
            _invoice.PersonInvoice.Cpf = DocumentValidation.FixCnpjCpf(_invoice.PersonInvoice?.Cpf);
            _invoice.Items?.ForEach(x =>
            {
                if (!string.IsNullOrEmpty(x.Item?.Name))
                {
                    x.Item.Name = x.Item.Name.Replace("\r\n", " ").Replace("\n", " ").Replace("\r", " ");
                }
            });
        }

        /// <summary>
        /// Builds the 44-digit access key: UF(2) + yyMM(4) + CNPJ/CPF(14) + model(2) + series(3) +
        /// number(9) + emission type(1) + code(8) + check digit(1). The series must have at most 3
        /// characters and the number at most 9 digits, so the first 43 characters line up with the
        /// weights.
        /// </summary>
        private void generateNewInvoiceKey()
        {
            string invoiceModel = "57";
            // The first two digits of the carrier's city IBGE code are its UF code, so
            // TransportCityIbgeCode must have at least 2 characters.
            string cityIbgeCode = this.TransportCityIbgeCode.ToString().Substring(0, 2);
            string issueDate = _invoice.IssueDate.Value.ToString("yyMM");
            string cnpj = StringTools.RemoveSpecialCharacters(TransportCnpjCpf, onlyNumeric: true).ToUpperInvariant().PadLeft(14, '0');
            string serie = _invoice.InvoiceSerie.PadLeft(3, '0');
            string number = _invoice.InvoiceNumber.ToString().PadLeft(9, '0');
            int type = 1;
            // Must match the code computed in setInvoiceKey.
            string code = (CRC32.Compute(Encoding.UTF8.GetBytes(_invoice.InvoiceSerie + _invoice.InvoiceNumber.ToString())) / 43).ToString().PadLeft(8, '0');

            if (_invoice.InInquireDanfe)
            {
                code = _invoice.OriginID.ToString().Substring(0, 1) + _invoice.OriginKey.ToString().PadLeft(7, '0');
            }

            var danfe = cityIbgeCode + issueDate + cnpj + invoiceModel + serie + number + type + code;
            int soma = 0;
            // Mod-11 check: each digit is multiplied by the weights 2 to 9, cycling from the
            // rightmost of the 43 digits, and the products are summed.
            for (int i = 0; i < 43; i++)
            {
                int digito = danfe[i] - 48;
                int fator = Parser.ToInt32("4329876543298765432987654329876543298765432"[i]);
                soma += digito * fator;
            }

            // The digit is 11 minus the remainder. For example, a sum of 280 leaves remainder 5,
            // so the digit is 6. A remainder of 0 or 1 gives 0, which keeps the digit to a single
            // character.
            int digit = 11 - soma % 11;

            if (soma % 11 < 2)
            {
                digit = 0;
            }

            // The key is written back to the invoice, and setDanfe then copies it into Danfe.
            _invoice.Danfe = cityIbgeCode + issueDate + cnpj + invoiceModel + serie + number + type + code + digit;
        }
    }
}
