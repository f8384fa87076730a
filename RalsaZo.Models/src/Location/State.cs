/*
 * State with acronym, name, IBGE code, its country's ID and name, and a long timestamp.
 */
namespace RalsaZo.Models.Location
{
    public class State
    {
        public int StateID { get; set; }
        public string Acronym { get; set; }
        public string Name { get; set; }
        public int IbgeCode { get; set; }
        public int CountryID { get; set; }
        public string CountryName { get; set; }
        public long TimeStamp { get; set; }
    }
}
