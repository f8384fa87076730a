namespace RalsaZo.Models.Partners
{
    /// <summary>
    /// Partner payment states with implicit values, from Pending at 0, the default, to Unknown at
    /// 9.
    /// </summary>
    public enum MercadoPagoPaymentStatus
    {
        Pending,
        Approved,
        Authorized,
        InProcess,
        InMediation,
        Rejected,
        Cancelled,
        Refunded,
        Chargeback,
        Unknown
    }
}
