/*
 * Phone as int region, area and number codes, so leading zeros are not kept.
 */
namespace RalsaZo.Models.Partners.Serasa
{
    public class Mobile
    {
        public int RegionCode { get; set; }
        public int AreaCode { get; set; }
        public int PhoneNumber { get; set; }
    }
}
