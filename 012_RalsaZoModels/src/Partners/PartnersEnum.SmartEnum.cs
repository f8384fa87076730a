using Ardalis.SmartEnum;

namespace RalsaZo.Models.Partners
{
    /// <summary>
    /// Each value is set explicitly, so adding a member leaves the others unchanged. Changing an
    /// existing value changes which name an integer already in use maps to. No member is zero, so
    /// default(PartnersEnum) names no partner.
    /// </summary>
    public enum PartnersEnum
    {
        BoletoSimples = 1,
        Moip = 3,
        MercadoPago = 4,
        GoogleAdwords = 5,
        GoogleMerchant = 6,
        GoogleSiteVerification = 7,
        Serasa = 8,
        MelhorEnvio = 9,
        Mandae = 10,
        LetsBank = 11,
        TotalExpress = 12,
        Correios = 13,
        Loggi = 14,
        BtgPactual = 16,
        Iti = 17,
        IFood = 18,
        UberEats = 19,
        Rappi = 20,
        TecBan = 21,
        Brivato = 23,
        CocaCola = 24,
        Vivo = 25,
        Asaas = 26,
        Migrate = 28,
        OpenFacil = 30,
        PicPay = 31,
        Bs2 = 32,
        FlashCourier = 33,
        Bradesco = 34,
        Goomer = 35,
        GoogleAdwordsSafra = 39,
        Galrator = 41,
        Facebook = 42,
        Marka = 46,
        MarketplaceMais = 47,
        PedePronto = 48,
        JamesDelivery = 49,
        ContaAzul = 50,
        Bling = 51,
        BoaVista = 53,
        Whatsapp = 55,
        Provu = 59,
        QFlash = 60,
        AnotaAI = 61,
        OpenDelivery = 63,
        Welvanor = 65,
        Belvo = 66,
        RDStation = 72,
        Sicredi = 74,
        InfraCommerce = 75,
        MercadoPagoPoint = 76,
        SuperC = 78,
        SmartPdv = 80,
        Brabedor = 81,
        ZapSign = 82,
        Venddor = 83,
        Unilever = 85,
        Qipu = 86,
        Valrolio = 87,
        DeliveryLab = 88,
        AppJusto = 89,
        QueroCredito = 90,
        FreeTrial = 91,
        BrabedorWhiteLabel = 93,
        FourReal = 95,
        SuperTroco = 96,
        FitBank = 98,
        Pluggy = 99,
        PagaLeve = 100,
        IziCredito = 101,
        Scanntech = 102,
        /// <summary>
        /// Give a new member an unused number. A reused number would make two names compare equal.
        /// </summary>
        Moovin = 104,
    }

}
