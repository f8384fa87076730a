namespace RalsaZo.Models.Person
{
    /// <summary>
    /// AddressTypeID of a client address: 1 is the main address (what the imports write for it),
    /// 3 the delivery address (what the Vtex and Loja Integrada imports write). Billing as 2 is a guess.
    /// </summary>
    public enum ClientAddressTypesEnum
    {
        Residential = 1,
        Billing = 2,
        Delivery = 3,
    }
}
