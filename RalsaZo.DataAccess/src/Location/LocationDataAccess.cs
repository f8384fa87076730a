/*
 * Wraps the location stored procedures. Each method fills Dapper DynamicParameters and calls the
 * shared Database helper. The two zipcode methods pass DatabaseEnum.Cep, while the city, state,
 * country and address code methods use the overloads without a database argument. The list methods
 * return the helper's List as it comes, and the single-row getters use QueryFirstOrDefault.
 */
using System.Collections.Generic;
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Location;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess.Location
{
    /// <summary>
    /// Postal codes (the Cep database) and the city, state and country tables. Filters left null
    /// or empty are not sent, so the procedure lists without them.
    /// </summary>
    public class LocationDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public LocationDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Returns null when the postal code is not stored yet.
        /// </summary>
        public ZipcodeAddressInfo GetZipcodeAddressInfo(string zipcode)
        {
            var parameters = new DynamicParameters();
            // The zipcode string is sent exactly as given; nothing here strips a hyphen or spaces,
            // so the format the caller passes is the one matched.
            parameters.Add("Zipcode", zipcode);

            return Database.QueryFirstOrDefault<ZipcodeAddressInfo>(DatabaseEnum.Cep, "ZipcodeAddressGet", parameters, logger);
        }

        public void ZipcodeAddressInsert(ZipcodeAddressInfo zipcodeAddressInfo)
        {
            var parameters = new DynamicParameters();
            // All five fields are sent, nulls included; unlike the list filters, nothing here is
            // skipped.
            parameters.Add("Zipcode", zipcodeAddressInfo.Zipcode);
            parameters.Add("Address", zipcodeAddressInfo.Address);
            parameters.Add("Neighborhood", zipcodeAddressInfo.Neighborhood);
            parameters.Add("City", zipcodeAddressInfo.City);
            parameters.Add("State", zipcodeAddressInfo.State);

            Database.Execute(DatabaseEnum.Cep, "ZipcodeAddressInsert", parameters, logger);
        }

        public List<City> CityList(int? countryID = null, int? stateID = null, string searchTerm = null)
        {
            var parameters = new DynamicParameters();
            // Each filter is added only when set. For example, CityList(stateID: 5) sends just
            // StateID, and an empty searchTerm sends no SearchTerm at all.
            if (countryID != null)
            {
                parameters.Add("CountryID", countryID);
            }
            if (stateID != null)
            {
                parameters.Add("StateID", stateID);
            }
            if (!string.IsNullOrEmpty(searchTerm))
            {
                parameters.Add("SearchTerm", searchTerm);
            }

            return Database.Query<City>("CityList", parameters, logger);
        }

        /// <summary>
        /// Finds the city by its ID or by its IBGE code; returns null when none matches.
        /// </summary>
        public City CityGet(int? ID = null, int? ibgeCode = null)
        {
            var parameters = new DynamicParameters();
            // Both keys may be sent together, and with neither set the procedure gets no
            // parameters. How such calls resolve is decided by CityGet, not here.
            if (ID != null)
            {
                parameters.Add("CityID", ID);
            }
            if (ibgeCode != null)
            {
                parameters.Add("IbgeCode", ibgeCode);
            }

            return Database.QueryFirstOrDefault<City>("CityGet", parameters, logger);
        }

        public List<Country> CountryList(int? countryID = null, string searchTerm = null)
        {
            var parameters = new DynamicParameters();
            // Same optional-parameter rule as CityList. A countryID of 0 is still sent, since only
            // null is skipped.
            if (countryID != null)
            {
                parameters.Add("CountryID", countryID);
            }
            if (!string.IsNullOrEmpty(searchTerm))
            {
                parameters.Add("SearchTerm", searchTerm);
            }

            return Database.Query<Country>("CountryList", parameters, logger);
        }

        public List<State> StateList(int? countryID = null, string searchTerm = null)
        {
            // Same rule again: a null countryID and a null or empty searchTerm leave StateList
            // unfiltered by them.
            var parameters = new DynamicParameters();
            if (countryID != null)
            {
                parameters.Add("CountryID", countryID);
            }
            if (!string.IsNullOrEmpty(searchTerm))
            {
                parameters.Add("SearchTerm", searchTerm);
            }

            return Database.Query<State>("StateList", parameters, logger);
        }

        /// <summary>
        /// The IBGE, BACEN and SIAFI codes of a city given by names; null when the city is unknown.
        /// </summary>
        public AddressCode AddressCodeGet(string city, string state, string country)
        {
            var parameters = new DynamicParameters();
            // Names, not IDs: all three are always sent, even when null or empty, so the matching
            // rules rest with AddressCodeGet.
            parameters.Add("City", city);
            parameters.Add("State", state);
            parameters.Add("Country", country);

            return Database.QueryFirstOrDefault<AddressCode>("AddressCodeGet", parameters, logger);
        }
    }
}
