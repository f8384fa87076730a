/*
 * Declares DeviceType, Plataform and PaymentTypeView, each numbered from 1. An unset field of any
 * of these types is 0, which matches no named member.
 */
namespace RalsaZo.Models.Partners.Dotz
{
    public enum DeviceType
    {
        Windows = 1,
        Android = 2,
        Linux = 3,
        iOS = 4,
        App = 5
    }

    public enum Plataform
    {
        Mobile = 1,
        Web = 2,
        Site = 3,
        Hotsite = 4,
        Pos = 5,
        Api = 6
    }

    public enum PaymentTypeView
    {
        Dinheiro = 1,
        Cartão_Crédito = 2,
        Cartão_Débito = 3,
        Voucher = 4,
        Cheque = 5,
        Outros = 6
    }
}
