namespace RalsaZo.Models.Person
{
    /// <summary>
    /// Person attribute types read by the business classes; written from its callers, members in
    /// the order they are used. The stored numbers are not in the code.
    /// </summary>
    public enum PersonAttributeEnum
    {
        NfseCodigoIncentivoFiscal,
        VendedorValorTotalItensServico,
        InstallationPartner
    }
}
