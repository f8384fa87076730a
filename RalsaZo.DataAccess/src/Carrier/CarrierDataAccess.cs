/*
 * Records and reads shipment tracking for sales orders through stored procedures, and each call
 * passes the installation's client id so that data stays scoped to one client. The write methods
 * add either a tracking record for an order or an occurrence for an existing record, which is
 * identified by its tracking info id. The read methods look a record up by sale order (with its
 * occurrences), by tracking code and partner, or list the records that are not yet finalized. The
 * installation attributes and the logger are set once in the constructor and shared by every call.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Carrier;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace RalsaZo.DataAccess.Carrier
{
    public class CarrierDataAccess
    {
        private readonly ILogger logger;

        /// <summary>
        /// Parâmetros de instalação
        /// </summary>
        public InstallAttributes installAttributes { get; }

        public CarrierDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public void CarrierSaveTrackingInfo(int salesOrderId, string trackingCode, DateTime trackingDate, PartnersEnum partner)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallId", installAttributes.ClientId);
            parameters.Add("SaleOrderId", salesOrderId);
            parameters.Add("TrackingCode", trackingCode);
            // Each new tracking record starts with last occurrence event id 1, whatever the
            // partner or date passed in; later events go through CarrierSaveTrackingOccurrence.
            parameters.Add("LastTrackingOccurrenceEventId", 1);
            parameters.Add("LastOccurrenceDate", trackingDate);
            // Enums are sent as their integer values, so the enum numbers must match the ids the
            // procedures expect.
            parameters.Add("PartnerId", (int)partner);
            
            Database.QueryFirstOrDefault<int>("TrackingInfoInsert", parameters, logger, CommandType.StoredProcedure);
        }

        public void CarrierSaveTrackingOccurrence(int trackingInfoId, OccurrenceEventEnum occurrenceEvent, DateTime occurrenceDate)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallId", installAttributes.ClientId);
            parameters.Add("TrackingInfoId", trackingInfoId);
            parameters.Add("TrackingOccurrenceEventId", (int)occurrenceEvent);
            parameters.Add("OccurrenceDate", occurrenceDate);
            
            Database.QueryFirstOrDefault<int>("TrackingOccurrenceInsert", parameters, logger, CommandType.StoredProcedure);
        }

        public TrackingInfo GetTrackingInfo(int saleOrderId)
        {
            TrackingInfo trackingInfo;
            using (SqlConnection connection = new SqlConnection(Database.GetConnectionString(DatabaseEnum.Sale, logger, true)))
            {
                DynamicParameters parameters = new DynamicParameters();
                parameters.Add("InstallID", installAttributes.ClientId);
                parameters.Add("SaleOrderId", saleOrderId);
                var result = Database.QueryMultiple<TrackingInfo, TrackingOccurrence>("TrackingInfoBySaleOrder", parameters, logger, 180);
                
                // The first result set holds the order's tracking record and the second holds its
                // occurrences.
                trackingInfo = result.Result1.FirstOrDefault();
                // Occurrences are attached only when a record exists, so an order with no tracking
                // gives null rather than an empty object.
                if (trackingInfo != null)
                {
                    trackingInfo.Occurrences = result.Result2.ToList();
                }
            }
            return trackingInfo;
        }

        public TrackingInfo GetTrackingInfoByTrackingCode(string trackingCode, PartnersEnum partner)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("TrackingCode", trackingCode);
            parameters.Add("PartnerId", (int)partner);

            // Unlike GetTrackingInfo, this reads a single row, so Occurrences is not filled here.
            return Database.QueryFirstOrDefault<TrackingInfo>("TrackingInfoGetByTrackingCode", parameters, logger, CommandType.StoredProcedure);
        }

        public List<TrackingInfo> GetTrackingInfoNotFinalized()
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);

            return Database.Query<TrackingInfo>("TrackingInfoGetNotFinalized", parameters, logger);
        }
    }
}
