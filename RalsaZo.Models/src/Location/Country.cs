/*
 * Country with ISO code, BACEN number and a long timestamp.
 */
namespace RalsaZo.Models.Location
{
    public class Country
    {
        public int CountryID { get; set; }
        public string Name { get; set; }
        public string IsoCode { get; set; }
        public int BacenNumber { get; set; }
        public long TimeStamp { get; set; }
    }
}
