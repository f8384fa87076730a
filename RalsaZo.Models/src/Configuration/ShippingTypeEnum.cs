namespace RalsaZo.Models.Configuration
{
    /// <summary>
    /// Freight modality (NF-e modFrete) as the ERP stores it in InvoiceCarrier.ShippingTypeID;
    /// the invoice issuer turns 79-84 into the codes 0, 1, 2, 9, 3 and 4.
    /// </summary>
    public enum ShippingTypeEnum
    {
        Emitente = 79,
        Destinatario = 80,
        Terceiros = 81,
        NaoTransporte = 82,
        ProprioRemetentei = 83,
        ProprioDestinatario = 84
    }
}
