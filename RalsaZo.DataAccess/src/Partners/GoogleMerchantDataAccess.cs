/*
 * Reads and writes one install's Google Merchant product records through named database commands,
 * and every call carries the install's ClientId as its install ID. An instance keeps the install
 * attributes and logger given at construction and shares them across all its methods, so one
 * object serves one install. The paged listing turns its status and availability filter lists into
 * one-column DataTables, which go out as table-valued parameters. The other methods pass scalar
 * values through Dapper DynamicParameters and return whatever the Database helper yields.
 */
using Dapper;
using RalsaZo.Models.Common;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Utils;
using System.Data;
using System.Collections.Generic;
using RalsaZo.Models.Partners.Google.Merchant;

namespace RalsaZo.DataAccess.Partners
{
    public class GoogleMerchantDataAccess
    {
        /// <summary>
        /// Supplies ClientId, which is added as the install ID parameter to every command this
        /// class runs.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public GoogleMerchantDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        #region "API - Catalog Base"

        /// <summary>
        /// Returns the install's full product list with no paging or filtering;
        /// PagedListGoogleMerchantProducts is the filtered, paged form.
        /// </summary>
        public List<GoogleMerchantProduct> ListGoogleMerchantProducts()
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);

            return Database.Query<GoogleMerchantProduct>("GoogleMerchantProductList", parameters, logger);
        }

        #endregion

        #region "GoogleMerchant - Products"

        /// <summary>
        /// Builds the availability filter as a one-column int table with one row per list entry, in
        /// list order. A null list gives the column with zero rows rather than null, so the
        /// table-valued parameter can still be sent. Example: a list of two availabilities yields
        /// two rows, each holding that enum's int value, and duplicates stay as separate rows.
        /// </summary>
        private DataTable CreatePagedListAvailabilityParameter(List<GoogleMerchantProductAvailability> availabilityList = null)
        {
            DataTable dtParameters = new DataTable();

            dtParameters.Columns.Add("Availability", typeof(int));

            if (availabilityList != null)
            {
                foreach (GoogleMerchantProductAvailability availabilityEnumValue in availabilityList)
                {
                    dtParameters.Rows.Add((int)availabilityEnumValue);
                }
            }

            return dtParameters;
        }

        /// <summary>
        /// Mirrors the availability builder but with a Status column: a null list gives an empty
        /// table, and otherwise each status becomes one int row.
        /// </summary>
        private DataTable CreatePagedListStatusParameter(List<GoogleMerchantProductStatuses> statusList = null)
        {
            DataTable dtParameters = new DataTable();

            dtParameters.Columns.Add("Status", typeof(int));

            if (statusList != null)
            {
                foreach (GoogleMerchantProductStatuses statusEnumValue in statusList)
                {
                    dtParameters.Rows.Add((int)statusEnumValue);
                }
            }

            return dtParameters;
        }

        /// <summary>
        /// Page and pageSize go into the command parameters and are also passed to ExecutePagedList
        /// itself; with the defaults, a call asks for page 1 with 20 items.
        /// </summary>
        public PagedList<GoogleMerchantProduct> PagedListGoogleMerchantProducts(int page = 1, int pageSize = 20,
            string searchParam = null, List<GoogleMerchantProductStatuses> status = null, List<GoogleMerchantProductAvailability> availability = null)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("page", page);
            parameters.Add("pageSize", pageSize);
            // A null or empty search text is left out of the parameters entirely rather than sent
            // as an empty string.
            if (!string.IsNullOrEmpty(searchParam))
            {
                parameters.Add("searchParam", searchParam);
            }
            // Both filter tables are always sent, even with no rows, because the builders never
            // return null.
            parameters.Add("@statusList", Database.GetTableValueParameter(this.CreatePagedListStatusParameter(status), "dbo.GoogleMerchantProductPagedListStatusType"));
            parameters.Add("@availabilityList", Database.GetTableValueParameter(this.CreatePagedListAvailabilityParameter(availability), "dbo.GoogleMerchantProductPagedListAvailabilityType"));

            return Database.ExecutePagedList<GoogleMerchantProduct>("GoogleMerchantProductPagedList", page, pageSize, parameters, logger);
        }

        public int BatchInsert(GoogleMerchantBatchMethod batchMethod, string batchContent)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            // Dapper sends the enum as its underlying integer value.
            parameters.Add("batchType", batchMethod);
            parameters.Add("batchContent", batchContent);

            // The int returned is whatever ExecuteScalar yields for this command.
            return Database.ExecuteScalar("GoogleMerchantBatchInsert", parameters, logger);
        }

        /// <summary>
        /// The three single-product lookups differ only in their key (item ID, product ID or offer
        /// ID), and each explicitly requests stored-procedure execution.
        /// </summary>
        public GoogleMerchantProduct GetGoogleMerchantProductByItemID(int itemID)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("itemID", itemID);

            return Database.QueryFirstOrDefault<GoogleMerchantProduct>("GoogleMerchantGetProductByItemID", parameters, logger, CommandType.StoredProcedure);
        }

        public GoogleMerchantProduct GetGoogleMerchantProduct(int googleMerchantProductID)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("googleMerchantProductID", googleMerchantProductID);

            return Database.QueryFirstOrDefault<GoogleMerchantProduct>("GoogleMerchantProductGet", parameters, logger, CommandType.StoredProcedure);
        }

        public GoogleMerchantProduct GetGoogleMerchantProductByOfferID(string offerID)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("offerID", offerID);

            return Database.QueryFirstOrDefault<GoogleMerchantProduct>("GoogleMerchantProductGetByOfferID", parameters, logger, CommandType.StoredProcedure);
        }

        /// <summary>
        /// Sends every field of the product together with its GoogleMerchantProductID. The model's
        /// ID property goes in under the name GoogleMerchantItemID, which is separate from
        /// GoogleMerchantProductID, and the int result comes from ExecuteScalar.
        /// </summary>
        public int SaveGoogleMerchantProduct(GoogleMerchantProduct googleMerchantProduct)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("googleMerchantProductID", googleMerchantProduct.GoogleMerchantProductID);
            parameters.Add("itemID", googleMerchantProduct.ItemID);
            parameters.Add("itemGridID", googleMerchantProduct.ItemGridID);
            parameters.Add("GoogleMerchantItemID", googleMerchantProduct.ID);
            parameters.Add("title", googleMerchantProduct.Title);
            parameters.Add("code", googleMerchantProduct.Code);
            parameters.Add("description", googleMerchantProduct.Description);
            parameters.Add("link", googleMerchantProduct.Link);
            parameters.Add("imageLink", googleMerchantProduct.ImageLink);
            parameters.Add("price", googleMerchantProduct.Price);
            parameters.Add("status", googleMerchantProduct.Status);
            parameters.Add("brand", googleMerchantProduct.Brand);
            parameters.Add("availability", googleMerchantProduct.Availability);
            parameters.Add("color", googleMerchantProduct.Color);
            parameters.Add("size", googleMerchantProduct.Size);

            return Database.ExecuteScalar("GoogleMerchantProductSave", parameters, logger);
        }

        public List<GoogleMerchantProductSummary> GetGoogleMerchantProductSummaries()
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);

            return Database.Query<GoogleMerchantProductSummary>("GoogleMerchantProductSummaryList", parameters, logger);
        }

        /// <summary>
        /// Unlike the paged list, this method always sends the search text, even when it is null or
        /// empty.
        /// </summary>
        public List<GoogleMerchantProduct> GetGoogleMerchantProductCatalogSuggestionList(string searchParam)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("searchParam", searchParam);

            return Database.Query<GoogleMerchantProduct>("GoogleMerchantProductCatalogSuggestionList", parameters, logger);
        }

        /// <summary>
        /// The delete methods discard the ExecuteScalar result and return nothing, so callers get
        /// no count of affected rows.
        /// </summary>
        public void GoogleMerchantProductDeleteImage(int googleMerchantProductID)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("googleMerchantProductID", googleMerchantProductID);

            Database.ExecuteScalar("GoogleMerchantProductDeleteImage", parameters, logger);
        }

        public void GoogleMerchantProductDelete(int googleMerchantProductID)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("googleMerchantProductID", googleMerchantProductID);

            Database.ExecuteScalar("GoogleMerchantProductDelete", parameters, logger);
        }

        /// <summary>
        /// Only the install ID is sent, so that value alone bounds which rows the command targets.
        /// </summary>
        public void GoogleMerchantProductDeleteAll()
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);

            Database.ExecuteScalar("GoogleMerchantProductDeleteAll", parameters, logger);
        }


        #endregion

    }
}
