/*
 * Read-only address view for invoices, giving text names alongside numeric city, state and country
 * codes; only the nullable AddressID can be set.
 */
namespace RalsaZo.Models.Fiscal
{
    public interface IAddressInvoice
    {
        int? AddressID { get; set; }

        string Address { get; }

        string Number { get; }

        string Complement { get; }

        string Quarter { get; }

        string ZipCode { get; }

        string CityName { get; }

        string StateName { get; }

        string CountryName { get; }

        /// <summary>
        /// An int rather than a bool; this contract does not limit its range.
        /// </summary>
        int IsAddressCodeFilled { get; }

        int CityID { get; }

        int StateID { get; }

        int CountryID { get; }

        int CityIbgeCode { get; }

        int CitySiafiCode { get; }

        int StateIbgeCode { get; }

        int CountryBacenCode { get; }
    }
}
