namespace RalsaZo.Models.Person
{
    /// <summary>
    /// A client's kind, stored as ClientTypeID and passed as the person entity type: 1 is a natural
    /// person (the "Pessoa física" of the B2C imports, which write 1), 0 a legal one, as in
    /// PersonEntityTypesEnum. Client and Customer are the natural person of a new sale's client.
    /// </summary>
    public enum ClientTypesEnum
    {
        ByLegalPerson = 0,
        Natural = 1,
        Client = 1,
        Customer = 1,
    }
}
