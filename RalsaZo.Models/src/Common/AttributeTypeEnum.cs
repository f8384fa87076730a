/*
 * Gives names to the integer keys of attribute types; prefixes such as NFE, NFSe, ECOMMERCE and
 * ECOMMERCE_BCASH group related members. Every member has an explicit value, so reordering the
 * list never changes the integer a member converts to. No member is 0, so
 * default(AttributeTypeEnum) names no attribute. Values are neither contiguous nor declared in
 * ascending order, and C# lets two members share a value without complaint, so adding a member
 * means checking the whole list for a clash.
 */
namespace RalsaZo.Models.Common
{
    public enum AttributeTypeEnum
    {
        CodigoRegimeTributario = 1,
        NFECRTSimples = 2,
        NFEFormatoImpressaoDANFE = 3,
        NFECertificado = 4,
        NFENumeroSequencial = 5,
        NFSeNumeroRPS = 6,
        NFSeWebservice = 7,
        ComissaoPadraoVendedor = 8,
        NFESenhaCertificado = 9,
        NFSeCodigoAtividade = 10,
        NFSeISSRetido = 11,
        EmailEnvioNFE = 12,
        NFSeDescontarValorISSTotal = 13,
        NFPLogin = 14,
        NFPSenha = 15,
        NFEEnviarEmailClientes = 16,
        NFETipoCertificado = 17,
        ECOMMERCESenha = 18,
        /// <summary>
        /// No member takes 19; the values jump from ECOMMERCESenha at 18 to 20 here.
        /// </summary>
        ECOMMERCEOptin = 20,
        ECOMMERCENascimento = 21,
        NFEHabilitarEnvioNFeServidor = 22,
        NFEEmitirNFe = 23,
        NFEEmitirNFSe = 24,
        ECOMMERCE_EmailContato = 25,
        ECOMMERCE_Logo = 26,
        ECOMMERCE_UseECommerce = 27,
        ECOMMERCE_AboutUs = 28,
        ECOMMERCE_StoreInfo = 29,
        ECOMMERCE_PoliticaEntrega = 30,
        ECOMMERCE_DESTAQUEBannerImagem = 31,
        ECOMMERCE_DESTAQUEDescricao = 32,
        ECOMMERCE_DESTAQUELink = 33,
        ECOMMERCE_Telefone = 34,
        ECOMMERCE_Fax = 35,
        ECOMMERCE_CartosCreditoAceitos = 36,
        ECOMMERCE_PagamentoViaBoleto = 37,
        ECOMMERCE_CartosDebitoAceitos = 38,
        ECOMMERCE_DisposicoesLegais = 39,
        ECOMMERCE_LayoutTemplate = 40,
        /// <summary>
        /// The suffixes of ECOMMERCE_BCASH_Email41 and ECOMMERCE_BCASH_Email48 repeat each member's
        /// own value, which keeps these two otherwise alike identifiers distinct.
        /// </summary>
        ECOMMERCE_BCASH_Email41 = 41,
        ECOMMERCE_BCASH_Token = 42,
        ECOMMERCE_BCASH_InUse = 43,
        ECOMMERCE_BCASH_Token_Consulta = 44,
        ECOMMERCE_Endereco = 45,
        ECOMMERCE_NumeroEndereco = 46,
        ECOMMERCE_Cidade = 47,
        ECOMMERCE_BCASH_Email48 = 48,
        ECOMMERCE_BCASH_Nome = 49,
        ECOMMERCE_BCASH_Sexo = 50,
        ECOMMERCE_BCASH_CPF = 51,
        ECOMMERCE_BCASH_DataNascimento = 52,
        ECOMMERCE_BCASH_Site = 53,
        ECOMMERCE_BCASH_NomeEmpresa = 54,
        ECOMMERCE_BCASH_NomeFantasia = 55,
        ECOMMERCE_BCASH_CNPJ = 56,
        ECOMMERCE_BCASH_Endereco = 57,
        ECOMMERCE_BCASH_EnderecoNumero = 58,
        ECOMMERCE_BCASH_Complemento = 59,
        ECOMMERCE_BCASH_Bairro = 60,
        ECOMMERCE_BCASH_CEP = 61,
        ECOMMERCE_BCASH_Cidade = 62,
        ECOMMERCE_BCASH_Estado = 63,
        ECOMMERCE_BCASH_TelefonePessoal = 64,
        ECOMMERCE_BCASH_TelefoneComercial = 65,
        ECOMMERCE_BCASH_TelefoneResidencial = 66,
        ZENDESK_COMPANY_ID = 67,
        CONTROLA_ESTOQUE_LOJA_VIRTUAL = 68,
        NFCeNumeroSequencial = 69,
        NFEEmitirNFCe = 70,
        ECOMMERCE_ImagemHeader = 71,

        DesktopClientEnabled = 72,

        CFOPPadraoNFCe = 73,

        /// <summary>
        /// 74 is skipped between CFOPPadraoNFCe at 73 and this member at 75.
        /// </summary>
        TokenQRCode = 75,
        ZenddeskBrabedorCompanyID = 76,
        DesktopClientPort = 77,

        /// <summary>
        /// No member has a value from 78 through 92.
        /// </summary>
        ProgramaCreditoPafEcf = 93,

        UseBarTab = 94,

        ObservacaoNfcePdv = 95,

        CompanyTimeZone = 98,

        SatSignature = 99,
        DesktopClientLocalServerIp = 100,
        DesktopClientLocalServerPort = 101,
        DaylightSaving = 102,
        UseBarTabServer = 103,
        UseKitchenPrinter = 104,
        UseTef = 105,
        UseButtonGroupPrinter = 106,

        UseHiddenCloseOperation = 120,
        StockValorizationMethod = 121,

        CNABSequential = 154,

        /// <summary>
        /// Declared after CNABSequential at 154, yet its value is 119, just below
        /// UseHiddenCloseOperation's 120; position in the list has no effect on the value.
        /// </summary>
        UseWaiterServiceTip = 119,
        ModalUpdateBankAccount = 156,

        ModalCertificatePromotionOffer = 158,
        ModalOfferComboEssential = 159,
        ModalOfferArquivoMais = 160,
        ModalUpdatePhoneBrinks = 163,
        AccountantMail = 164,

        /// <summary>
        /// Declared last, but 151 lies below 154 and the values up to 164; the highest value in the
        /// enum is AccountantMail's 164.
        /// </summary>
        OnBoardingHome = 151
    }
}
