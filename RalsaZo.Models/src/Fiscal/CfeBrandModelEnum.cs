/*
 * CF-e device brands and models numbered 0 to 18. Zero belongs to the first brand, not to NONE,
 * which is 18, so an unset value reads as that brand.
 */
namespace RalsaZo.Models.Fiscal
{
    public enum CfeBrandModelEnum
    {
        Sweda = 0,
        Bematech = 1,
        BematechGo = 2,
        Elgin = 3,
        Elgin2 = 4,
        ElginSmartSat = 5,
        ElginMfe = 6,
        Gertec = 7,
        Urano = 8,
        Kryptus = 9,
        Dimep = 10,
        Tanca = 11,
        Nitere = 12,
        Daruma = 13,
        Epson = 14,
        TancaMFE = 15,
        ControliD = 16,
        CSDevices = 17,
        NONE = 18
    }
}
