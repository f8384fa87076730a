namespace RalsaZo.Models.Person
{
    /// <summary>
    /// AddressTypeID of a delivery address, 3 as the B2C imports write it.
    /// </summary>
    public enum AddressTypesEnum
    {
        DeliveryAddress = 3,
    }
}
