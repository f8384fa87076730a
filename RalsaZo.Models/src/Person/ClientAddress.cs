/*
 * Holds one client address with its type, default flag, location fields and codes. It derives its
 * delivery and billing flags, a neighborhood alias and a state code from the stored fields.
 */
using RalsaZo.Models.B2cIntegration;

namespace RalsaZo.Models.Person
{
    public class ClientAddress
    {
        public int? ClientAddressID { get; set; }
        public int ClientID { get; set; }
        public int AddressTypeID { get; set; }
        public int? AddressID { get; set; }
        public string Address { get; set; }
        public string Number { get; set; }
        public string Complement { get; set; }
        public string District { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Country { get; set; }
        public string Zipcode { get; set; }
        public int CityIbgeCode { get; set; }
        public bool CanDelete { get; set; }
        public string OfflineID { get; set; }
        public bool IsActive { get; set; }
        public bool IsDefault { get; set; }
        /// <summary>
        /// True only when IsDefault is set and AddressTypeID equals the Delivery member of
        /// ClientAddressTypesEnum. The billing flag below works the same way with Billing.
        /// </summary>
        public bool IsDefaultDeliveryAddress => IsDefault && AddressTypeID == (int)ClientAddressTypesEnum.Delivery;
        public bool IsDefaultBillingAddress => IsDefault && AddressTypeID == (int)ClientAddressTypesEnum.Billing;
        public string Neighborhood => District;
        public string RecipientName { get; set; }

        public int StateIbgeCode
        {
            get
            {
                // Returns 0 when no city code is set or it has a single digit. Otherwise the first
                // two digits of the city code become the state code, so 3550308 gives "35" and
                // then 35.
                if (CityIbgeCode == 0 || CityIbgeCode.ToString().Length < 2)
                    return 0;

                return int.Parse(CityIbgeCode.ToString().Substring(0, 2));
            }
        }

        public bool InExterior { get; set; }
        public int? CountryBacenCode { get; set; }

        public B2cSaleOrderAddress B2cSaleOrderAddress { get; set; }
    }
}
