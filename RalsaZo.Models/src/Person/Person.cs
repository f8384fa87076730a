/*
 * Summarizes a person record with role flags. IsClient, IsSupplier and IsEmployee are independent
 * bools, so one record can carry several roles at once.
 */
namespace RalsaZo.Models.Person
{
    public class Person
    {
        public int PersonID { get; set; }
        public string OfficialName { get; set; }
        public bool Blocked { get; set; }
        public PersonEntityTypesEnum PersonEntityType { get; set; }
        public string DocumentNumber { get; set; }
        public string Email { get; set; }
        public bool IsClient { get; set; }
        public bool IsSupplier { get; set; }
        public bool IsEmployee { get; set; }
        public bool IsAvailable { get; set; }
    }
}
