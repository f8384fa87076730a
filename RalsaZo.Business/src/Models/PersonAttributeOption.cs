namespace RalsaZo.Models.Person
{
    /// <summary>
    /// Options of the person attributes, by attribute; written from its callers (the stored numbers are not in the code).
    /// </summary>
    public static class PersonAttributeOption
    {
        public enum Partner
        {
            Letsbank
        }
    }
}
