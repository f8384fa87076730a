/*
 * Lists UpStore products as an enum whose explicit numbers are the stored codes. Each member's
 * label comes from the DescriptionAttribute, which is imported from System.ComponentModel, rather
 * than from the member name. The members can be read in two blocks: one that carries Description
 * text, and a later block, ending the enum, that carries none.
 */
using System.ComponentModel;

namespace RalsaZo.Models.UpStore
{
    /// <summary>
    /// Each member's display text comes from its Description attribute, not its name. DeliveryApps
    /// shows as "Delivery+" and Welvanor as "Certificado Digital RalsaZo". Values are explicit,
    /// leave gaps and are not in ascending order: Qipu = 86 comes before QueroCredito = 80. Add a
    /// member with a number not already used, and leave existing numbers as they are. There is no
    /// zero member, so default(UpStoreEnum) matches no product.
    /// </summary>
    public enum UpStoreEnum
    {
        /// <summary>
        /// Numbering starts at 1 but skips 3, 12, 14, 17, 18 and 21 in this early stretch, so an
        /// integer in that range has no matching member unless it appears below.
        /// </summary>
        [Description("Sweda")]
        Sweda = 1,

        [Description("Kryptus")]
        Kryptus = 2,

        [Description("Delivery+")]
        DeliveryApps = 4,

        [Description("Google Adwords")]
        GoogleAdwords = 5,

        [Description("Suporte Premium")]
        SupportPremium = 6,

        [Description("OpenFácil")]
        OpenFacil = 7,

        [Description("Anúncio Zero")]
        AnuncioZero = 8,

        [Description("RalsaZo+")]
        RalsaZoMais = 9,

        [Description("MarketPlace+")]
        MarketPlaceMais = 10,

        [Description("Arquivo+")]
        ArquivoMais = 11,

        [Description("Certificado Digital")]
        CertificadoDigital = 13,

        [Description("Mercado Pago")]
        MercadoPago = 15,

        [Description("Moip")]
        Moip = 16,

        [Description("Software Express")]
        SoftwareExpress = 19,

        [Description("PicPay")]
        PicPay = 20,

        [Description("Iti")]
        Iti = 22,

        [Description("FENNOVIO Banking")]
        FENNOVIOBanking = 23,

        [Description("LetsBank")]
        LetsBank = 24,

        [Description("Accredito")]
        Accredito = 29,

        [Description("Quod")]
        Quod = 31,

        [Description("Microsoft")]
        Microsoft = 33,

        [Description("QR Point")]
        QRPoint = 34,

        [Description("Boa Vista")]
        BoaVista = 35,

        [Description("Facebook")]
        Facebook = 36,

        [Description("Banco24Horas")]
        Banco24Horas = 37,

        [Description("Melhor Envio")]
        MelhorEnvio = 38,

        /// <summary>
        /// Values jump from MelhorEnvio = 38 to 51, so no member uses 39 through 50.
        /// </summary>
        [Description("FENNOVIO Turbo")]
        FENNOVIOTurbo = 51,

        [Description("Marka")]
        Marka = 54,

        [Description("Primeiro Uso")]
        PrimeiroUso = 55,

        [Description("Meu FENNOVIO")]
        MeuFENNOVIO = 57,

        [Description("Certificado Digital RalsaZo")]
        Welvanor = 58,

        [Description("Pluggy")]
        Pluggy = 59,

        [Description("Belvo")]
        Belvo = 59,

        [Description("Combo Essencial")]
        ComboEssencial = 61,

        [Description("Combo Restaurantes")]
        ComboRestaurantes = 62,

        [Description("Combo Ecommerce")]
        ComboEcommerce = 63,

        [Description("Combo Fiscal")]
        ComboFiscal = 64,

        [Description("FennovioSign")]
        FennovioSign = 67,

        [Description("Concilia Facil")]
        ConciliaFacil = 68,

        [Description("Sicredi")]
        Sicredi = 69,

        [Description("Smart PDV")]
        SmartPdv = 71,

        [Description("PDV Mais")]
        PdvMais = 73,

        [Description("AppNFSe")]
        AppNFSe = 74,

        [Description("Qipu")]
        Qipu = 86,

        [Description("Quero Credito")]
        QueroCredito = 80,

        [Description("FennovioUltra")]
        FennovioUltra = 81,

        /// <summary>
        /// Vr = 90, FourReal = 95, SuperTroco = 89 and Btg = 87 are declared out of numeric order,
        /// so sorting members by value gives a different sequence than reading them top to bottom.
        /// </summary>
        [Description("Vr")]
        Vr = 90,

        [Description("Four Real")]
        FourReal = 95,

        [Description("SuperTroco")]
        SuperTroco = 89,

        [Description("Btg")]
        Btg = 87,

        /// <summary>
        /// After this run the numbers continue at 102 and then 106, so 103 to 105 belong to no
        /// member.
        /// </summary>
        [Description("RalsaZoPDV")]
        RalsaZoPDV = 102,

        [Description("RalsaZoAPPVendasBalcao")]
        RalsaZoAPPVendasBalcao = 106,
        /// <summary>
        /// From AdsFree to the end, values run from 107 to 135 with no gaps, and none of these
        /// members has a Description attribute. A label read from DescriptionAttribute therefore
        /// finds nothing for them, and the next free number after the last member is 136.
        /// </summary>
        AdsFree = 107,
        AgendaOnlineV2 = 108,
        AssinadorDigital = 109,
        BtgBanking = 110,
        CarteiraDigitalCliente = 111,
        DeliveryMais = 112,
        EmissorDeNotas = 113,
        EmissorNfeWin = 114,
        Enterprise = 115,
        FSRalsaZo = 116,
        LICENSE_ONLINE_OFFLINE = 117,
        MonitorNFe = 118,
        Pdv = 119,
        PersonalIssuerInvoice = 120,
        ProUpPlus = 121,
        RalsaZo = 122,
        RalsaZoBusiness = 123,
        RalsaZoLite = 124,
        RalsaZoPDVCartao = 125,
        RalsaZo_Contrato = 126,
        RalsaZo_Erp = 127,
        RalsaZo_Pdv_Prime = 128,
        RalsazoToolPdvFree = 129,
        RalsazoToolPdvProFree = 130,
        SendNfeEmissor = 131,
        Servicos = 132,
        UPSTORE = 133,
        logotipo_up = 134,
        up_account = 135,
    }
}
