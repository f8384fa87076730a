/*
 * A plain address value used by UpStoreOrder.Address. Every part, Number and ZipCode included, is
 * a string.
 */
namespace RalsaZo.Models.UpStore
{
    public class UpStoreAddress
    {
        public string City { get; set; }
        public string Complement { get; set; }
        public string District { get; set; }
        public string Number { get; set; }
        public string State { get; set; }
        public string Street { get; set; }
        public string ZipCode { get; set; }
    }
}
