/*
 * Reads and writes the company's addresses through named database commands, and each call sends
 * the install id from installAttributes. List and GetPagedList return sets of addresses. Get
 * returns one address chosen by id or by the billing, e-commerce and delivery flags, sending only
 * the criteria that are set. Insert and Update send the whole CompanyAddress field set, Delete
 * sends only the id, and Insert writes the scalar it gets back into AddressID on the passed
 * object. CompanyAddress is an alias for the InvoiceIssuer fiscal model, so that is the type every
 * method reads and returns.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Utils;
using System.Collections.Generic;
using CompanyAddress = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyAddress;

namespace RalsaZo.DataAccess.Person
{
    public class CompanyAddressDataAccess
    {
        /// <summary>
        /// Its ClientId is sent as installID on every command, which ties each call to one install.
        /// </summary>
        private readonly RalsaZo.Models.Common.InstallAttributes installAttributes;
        private readonly RalsaZo.Erp.Interfaces.Logging.ILogger logger;

        public CompanyAddressDataAccess(RalsaZo.Models.Common.InstallAttributes installAttributes, RalsaZo.Erp.Interfaces.Logging.ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public List<CompanyAddress> List()
        {
            var parameter = new DynamicParameters();
            parameter.Add("installID", installAttributes.ClientId);

            return RalsaZo.Utils.Database.Query<CompanyAddress>("CompanyAddressList", parameter, logger);
        }

        /// <summary>
        /// page and pageSize are added to the parameters and are also passed separately to
        /// ExecutePagedList, as in the other paged lists.
        /// </summary>
        public PagedList<CompanyAddress> GetPagedList(int page = 1, int pageSize = 20)
        {
            var parameter = new DynamicParameters();
            parameter.Add("installID", installAttributes.ClientId);
            parameter.Add("page", page);
            parameter.Add("pageSize", pageSize);

            return RalsaZo.Utils.Database.ExecutePagedList<CompanyAddress>("CompanyAddressPagedList", page, pageSize, parameter, logger);
        }

        /// <summary>
        /// Any argument without a value is left out of the parameters rather than sent as null, so
        /// callers can search by id alone, by one or more flags, or by install only. Example:
        /// Get(null, true, null, null) sends only installID and billingAddress.
        /// </summary>
        public CompanyAddress Get(int? addressID, bool? billingAddress, bool? ecommerceAddress, bool? deliveryAddress)
        {
            var parameter = new DynamicParameters();
            parameter.Add("installID", installAttributes.ClientId);

            if (addressID.HasValue)
                parameter.Add("addressID", addressID);

            if (billingAddress.HasValue)
                parameter.Add("billingAddress", billingAddress);

            if (ecommerceAddress.HasValue)
                parameter.Add("ecommerceAddress", ecommerceAddress);

            if (deliveryAddress.HasValue)
                parameter.Add("deliveryAddress", deliveryAddress);

            // When no row matches, QuerySingleOrDefault yields the default, so callers must handle
            // a missing address.
            return RalsaZo.Utils.Database.QuerySingleOrDefault<CompanyAddress>("CompanyAddressGet", parameter, logger);
        }

        public void Insert(CompanyAddress companyAddress)
        {
            DynamicParameters parameter = new DynamicParameters();
            parameter.Add("installID", installAttributes.ClientId);
            parameter.Add("personID", companyAddress.PersonID);
            // AddressID is sent on insert too, and is then replaced by the scalar the command
            // returns.
            parameter.Add("addressID", companyAddress.AddressID);
            parameter.Add("inAddress", companyAddress.InAddress);
            parameter.Add("addressName", companyAddress.AddressName);
            parameter.Add("streetName", companyAddress.StreetName);
            parameter.Add("streetNumber", companyAddress.StreetNumber);
            parameter.Add("addressComplement", companyAddress.AddressComplement);
            parameter.Add("quarter", companyAddress.Quarter);
            parameter.Add("city", companyAddress.City);
            parameter.Add("stateUF", companyAddress.StateUF);
            parameter.Add("country", companyAddress.Country);
            parameter.Add("zipCode", companyAddress.ZipCode);
            parameter.Add("latitude", companyAddress.Latitude);
            parameter.Add("longitude", companyAddress.Longitute);
            parameter.Add("addressTypeID", companyAddress.AddressTypeID);
            parameter.Add("isDefaultFatAddress", companyAddress.IsDefaultFatAddress);
            parameter.Add("isDefaultEcmAddress", companyAddress.IsDefaultEcmAddress);
            parameter.Add("isDefaultEntAddress", companyAddress.IsDefaultEntAddress);
            parameter.Add("cityIbgeCode", companyAddress.CityIbgeCode);

            // The caller's object receives the new value in place, so code holding the same
            // instance sees the id after this returns.
            companyAddress.AddressID = RalsaZo.Utils.Database.ExecuteScalar("CompanyAddressInsert", parameter, logger);
        }

        public void Update(CompanyAddress companyAddress)
        {
            // The parameter names and order match Insert, so a new CompanyAddress field must be
            // added to both methods to be stored on create and on edit.
            DynamicParameters parameter = new DynamicParameters();
            parameter.Add("installID", installAttributes.ClientId);
            parameter.Add("personID", companyAddress.PersonID);
            // Together with installID, this identifies the row to change. The remaining parameters
            // carry the new values.
            parameter.Add("addressID", companyAddress.AddressID);
            parameter.Add("inAddress", companyAddress.InAddress);
            parameter.Add("addressName", companyAddress.AddressName);
            parameter.Add("streetName", companyAddress.StreetName);
            parameter.Add("streetNumber", companyAddress.StreetNumber);
            parameter.Add("addressComplement", companyAddress.AddressComplement);
            parameter.Add("quarter", companyAddress.Quarter);
            parameter.Add("city", companyAddress.City);
            parameter.Add("stateUF", companyAddress.StateUF);
            parameter.Add("country", companyAddress.Country);
            parameter.Add("zipCode", companyAddress.ZipCode);
            parameter.Add("latitude", companyAddress.Latitude);
            parameter.Add("longitude", companyAddress.Longitute);
            parameter.Add("addressTypeID", companyAddress.AddressTypeID);
            parameter.Add("isDefaultFatAddress", companyAddress.IsDefaultFatAddress);
            parameter.Add("isDefaultEcmAddress", companyAddress.IsDefaultEcmAddress);
            parameter.Add("isDefaultEntAddress", companyAddress.IsDefaultEntAddress);
            parameter.Add("cityIbgeCode", companyAddress.CityIbgeCode);

            RalsaZo.Utils.Database.Execute("CompanyAddressUpdate", parameter, logger, 180);
        }

        /// <summary>
        /// Deletion takes only the id, which is paired with installID like every other call here.
        /// </summary>
        public void Delete(int addressID)
        {
            DynamicParameters parameter = new DynamicParameters();
            parameter.Add("installID", installAttributes.ClientId);
            parameter.Add("addressID", addressID);

            RalsaZo.Utils.Database.Execute("CompanyAddressDelete", parameter, logger, 180);
        }
    }
}
