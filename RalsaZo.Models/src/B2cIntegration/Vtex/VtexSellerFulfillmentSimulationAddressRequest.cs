/*
 * Address block for a fulfillment simulation, filled from a company address. The constructor
 * copies zip code, city, state, street, number, quarter and complement, and fixes the type as
 * pickup and the country as BRA. A null companyAddress throws a NullReferenceException on the
 * first read.
 */
using CompanyAddress = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyAddress;

namespace RalsaZo.Models.B2cIntegration.Vtex
{
    public class VtexSellerFulfillmentSimulationAddressRequest
    {
        /// <summary>
        /// The store's address, offered as the pickup point.
        /// </summary>
        public VtexSellerFulfillmentSimulationAddressRequest(CompanyAddress companyAddress)
        {
            this.addressType = "pickup";
            this.postalCode = companyAddress.ZipCode;
            this.city = companyAddress.City;
            this.state = companyAddress.StateUF;
            // The country is fixed whatever the company address holds.
            this.country = "BRA";
            this.street = companyAddress.StreetName;
            this.number = companyAddress.StreetNumber;
            this.neighborhood = companyAddress.Quarter;
            this.complement = companyAddress.AddressComplement;
        }

        public string addressType { get; set; }
        public string postalCode { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string country { get; set; }
        public string street { get; set; }
        public string number { get; set; }
        public string neighborhood { get; set; }
        public string complement { get; set; }
    }
}
