namespace RalsaZo.Models.Partners.Brabedor
{
    /// <summary>
    /// Which Brabedor service a call goes to; the name tags its log entries and errors.
    /// </summary>
    public enum BrabedorCode
    {
        BrabedorSP,
        BrabedorBR,
        BrabedorWL,
        BrabedorWLWhatsAppNotification,
        BrabedorCpe
    }
}
