/*
 * Two payment types, Boleto = 1 and Credito = 2; 0 is undefined.
 */
using RalsaZo.Models.Common;

namespace RalsaZo.Models.PayFaster
{
    public enum PayfasterPaymentTypeEnum
    {
        Boleto = 1,
        Credito = 2,
    }
}
