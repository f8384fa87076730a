/*
 * Builds the parameter sets for a family of sales reports and returns each report's rows as a
 * typed list. Each method starts a Dapper DynamicParameters object with the installation's
 * ClientId and, in most cases, a date range. It then passes that object, the shared logger and a
 * report-specific name to the static Query helper. Methods that take pdv, erp and ecommerce flags
 * share one rule: if all three are false, all three are sent as true. Optional filters follow two
 * patterns: some are always added, even as null, and others are left out when null.
 */
namespace RalsaZo.DataAccess.Report.Sale
{
    using System;
    using System.Collections.Generic;
    using Dapper;
    using RalsaZo.Erp.Interfaces.Logging;
    using RalsaZo.Models.Common;
    using RalsaZo.Models.Report;
    using RalsaZo.Utils;
    using static RalsaZo.Utils.Database;

    public class ReportSaleDataAccess
    {
        #region Attributes

        /// <summary>
        /// Supplies the ClientId that every method sends as its installation parameter.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        /// <summary>
        /// Handed unchanged to every Query call.
        /// </summary>
        private readonly ILogger logger;

        #endregion

        /// <summary>
        /// Both dependencies are stored as given, with no null check here.
        /// </summary>
        public ReportSaleDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Returns sales grouped by payment type, filtered by channel flags, an optional operator,
        /// payment type and payment condition.
        /// </summary>
        public List<ReportSaleByPaymentType> ListReportSaleByPaymentType(
            DateTime startDate, DateTime endDate, bool Pdv, bool Erp, bool Ecommerce, int? OperatorID, int? PaymentTypeID, int? PaymentConditionID)
        {
            var param = new Dapper.DynamicParameters();
            param.Add("installID", this.installAttributes.ClientId);
            param.Add("startDate", startDate);
            param.Add("endDate", endDate);

            // Worked case: flags (false, false, false) become (true, true, true), so selecting no
            // channel means every channel. Flags of (true, false, false) pass through unchanged
            // and filter to one channel.
            if (!Pdv && !Erp && !Ecommerce)
            {
                Pdv = Erp = Ecommerce = true;
            }

            param.Add("pdv", Pdv);
            param.Add("erp", Erp);
            param.Add("ecommerce", Ecommerce);

            // OperatorID is added only when it has a value, so a null operator leaves the
            // parameter out entirely rather than sending null.
            if (OperatorID != null)
            {
                param.Add("OperatorID", OperatorID);
            }

            // Unlike OperatorID, these two filters are always added, so null values are sent
            // explicitly.
            param.Add("PaymentTypeID", PaymentTypeID);
            param.Add("PaymentConditionID", PaymentConditionID);

            return Query<ReportSaleByPaymentType>("ReportSaleByPaymentTypeList", param, logger);
        }

        public List<ReportSaleByPos> ListReportSaleByPos(DateTime startDate, DateTime endDate, int? sellerID, int? operatorID, int? posID)
        {
            var param = new Dapper.DynamicParameters();

            param.Add("installID", this.installAttributes.ClientId);
            param.Add("startDate", startDate);
            param.Add("endDate", endDate);
            // All three filters are always added, so a null seller, operator or point of sale is
            // sent as a null parameter.
            param.Add("sellerID", sellerID);
            param.Add("operatorID", operatorID);
            param.Add("posID", posID);

            return Query<ReportSaleByPos>("ReportSaleByPosList", param, logger);
        }

        /// <summary>
        /// ClientID and ProductID default to null, so callers can leave them off.
        /// </summary>
        public List<ReportSaleBySeller> ListReportSaleBySeller(
            DateTime startDate, DateTime endDate, bool Pdv, bool Erp, bool Ecommerce, int? saleOrigin, int? SellerID, int? ClientID = null, int? ProductID = null)
        {
            var param = new DynamicParameters();
            param.Add("installID", this.installAttributes.ClientId);
            param.Add("startDate", startDate);
            param.Add("endDate", endDate);

            if (!Pdv && !Erp && !Ecommerce)
            {
                Pdv = Erp = Ecommerce = true;
            }

            param.Add("pdv", Pdv);
            param.Add("erp", Erp);
            param.Add("ecommerce", Ecommerce);

            // SellerID, ClientID and ProductID are each added only when non-null. With all three
            // null, the parameter set holds only the installation id, the dates and the three
            // channel flags.
            if (SellerID != null)
            {
                param.Add("SellerID", SellerID);
            }

            if (ClientID != null)
            {
                param.Add("ClientID", ClientID);
            }

            if (ProductID != null)
            {
                param.Add("ProductID", ProductID);
            }

            return Query<ReportSaleBySeller>("ReportSaleBySellerList", param, logger);
        }

        /// <summary>
        /// Builds the same parameters as ListReportSaleBySeller without the ProductID filter, then
        /// runs a different report name.
        /// </summary>
        public List<ReportTicketSaleBySeller> ListReportTicketSaleBySeller(
            DateTime startDate, DateTime endDate, bool Pdv, bool Erp, bool Ecommerce, int? saleOrigin, int? SellerID, int? ClientID)
        {
            var param = new DynamicParameters();
            param.Add("installID", this.installAttributes.ClientId);
            param.Add("startDate", startDate);
            param.Add("endDate", endDate);

            if (!Pdv && !Erp && !Ecommerce)
            {
                Pdv = Erp = Ecommerce = true;
            }

            param.Add("pdv", Pdv);
            param.Add("erp", Erp);
            param.Add("ecommerce", Ecommerce);

            if (SellerID != null)
            {
                param.Add("SellerID", SellerID);
            }

            if (ClientID != null)
            {
                param.Add("ClientID", ClientID);
            }

            return Query<ReportTicketSaleBySeller>("ReportTicketSaleBySellerList", param, logger);
        }

        /// <summary>
        /// Has the widest filter set in this class: channel flags, two nullable flags, and optional
        /// operator, item, category, subcategory and partner filters.
        /// </summary>
        public List<ReportSaleByTotal> ListReportSaleByTotal(DateTime startDate, DateTime endDate, bool Pdv, bool Erp, bool Ecommerce, int? saleOrigin, int? OperatorID, bool? mundoGeek, bool? lorlatix, int? itemID, int? categoryID, int? subCategoryID, int? originPartner)
        {
            var param = new DynamicParameters();
            param.Add("installID", this.installAttributes.ClientId);
            param.Add("startDate", startDate);
            param.Add("endDate", endDate);

            if (!Pdv && !Erp && !Ecommerce)
            {
                Pdv = Erp = Ecommerce = true;
            }

            param.Add("pdv", Pdv);
            param.Add("erp", Erp);
            param.Add("ecommerce", Ecommerce);
            // mundoGeek and lorlatix are always sent, so null reaches the query as null, while the
            // numeric filters below are left out when null.
            param.Add("mundoGeek", mundoGeek);
            param.Add("lorlatix", lorlatix);

            if (OperatorID != null)
            {
                param.Add("OperatorID", OperatorID);
            }

            if (itemID != null)
            {
                param.Add("itemID", itemID);
            }
            
            if (categoryID != null)
            {
                param.Add("categoryID", categoryID);
            }

            if (subCategoryID != null)
            {
                param.Add("subCategoryID", subCategoryID);
            }

            if (originPartner != null)
            {
                param.Add("originPartner", originPartner);
            }

            return Query<ReportSaleByTotal>("ReportSaleByTotalList", param, logger);
        }

        /// <summary>
        /// Takes only the date range and the channel flags, with the same all-false-means-all rule.
        /// </summary>
        public List<ReportSalePersonAbcCurve> ListReportSalePersonAbcCurve(
            DateTime startDate, DateTime endDate, bool Pdv, bool Erp, bool Ecommerce)
        {
            var param = new DynamicParameters();
            param.Add("installID", this.installAttributes.ClientId);
            param.Add("startDate", startDate);
            param.Add("endDate", endDate);

            if (!Pdv && !Erp && !Ecommerce)
            {
                Pdv = Erp = Ecommerce = true;
            }

            param.Add("pdv", Pdv);
            param.Add("erp", Erp);
            param.Add("ecommerce", Ecommerce);

            return Query<ReportSalePersonAbcCurve>("ReportSalePersonAbcCurveList", param, logger);
        }

        public List<ReportSalesByPeriod> ListReportSaleByPeriod(
            DateTime startDate, DateTime endDate, bool Pdv, bool Erp, bool Ecommerce, int? OperatorID, int? SellerID, bool? mundoGeek, bool? lorlatix, int? deliveryTypeID)
        {
            var param = new DynamicParameters();
            param.Add("installID", this.installAttributes.ClientId);
            param.Add("startDate", startDate);
            param.Add("endDate", endDate);

            if (!Pdv && !Erp && !Ecommerce)
            {
                Pdv = Erp = Ecommerce = true;
            }

            param.Add("pdv", Pdv);
            param.Add("erp", Erp);
            param.Add("ecommerce", Ecommerce);

            // OperatorID and SellerID are added only when set.
            if (OperatorID != null)
            {
                param.Add("OperatorID", OperatorID);
            }

            if (SellerID != null)
            {
                param.Add("SellerID", SellerID);
            }

            // Both nullable flags are always added, matching ListReportSaleByTotal.
            param.Add("mundoGeek", mundoGeek);
            param.Add("lorlatix", lorlatix);

            if (deliveryTypeID != null)
            {
                param.Add("originPartner", deliveryTypeID);
            }
            

            return Query<ReportSalesByPeriod>("ReportSaleByPeriodList", param, logger);
        }

        /// <summary>
        /// Takes no date range or filters, so the installation id is the only parameter sent.
        /// </summary>
        public List<ReportSalesByPeriodDeliveryPlus> ListReportSaleByPeriodDeliveryPlus()
        {
            var param = new DynamicParameters();
            param.Add("installID", this.installAttributes.ClientId);

            return Query<ReportSalesByPeriodDeliveryPlus>("ReportSaleByPeriodDeliveryPlusList", param, logger);
        }

        /// <summary>
        /// Follows the same pattern as the payment-type report, but its only optional filter is
        /// OperatorID, which is added only when set.
        /// </summary>
        public List<ReportSalesByDiscount> ListReportSaleByDiscount(
            DateTime startDate, DateTime endDate, bool Pdv, bool Erp, bool Ecommerce, int? OperatorID)
        {
            var param = new DynamicParameters();
            param.Add("installID", this.installAttributes.ClientId);
            param.Add("startDate", startDate);
            param.Add("endDate", endDate);

            if (!Pdv && !Erp && !Ecommerce)
            {
                Pdv = Erp = Ecommerce = true;
            }

            param.Add("pdv", Pdv);
            param.Add("erp", Erp);
            param.Add("ecommerce", Ecommerce);

            if (OperatorID != null)
            {
                param.Add("OperatorID", OperatorID);
            }

            return Query<ReportSalesByDiscount>("ReportSaleByDiscountList", param, logger);
        }

        /// <summary>
        /// Takes only the installation and the date range, and uses the capitalised InstallId,
        /// StartDate and EndDate names, as the purchase consignment report does.
        /// </summary>
        public List<ReportSaleConsigned> ListReportSaleConsigned(DateTime startDate, DateTime endDate)
        {
            var param = new Dapper.DynamicParameters();

            param.Add("InstallId", this.installAttributes.ClientId);
            param.Add("StartDate", startDate);
            param.Add("EndDate", endDate);

            return Query<ReportSaleConsigned>("ReportSaleConsignedList", param, logger);
        }

        public List<ReportSaleByCfop> ListReportSaleByCfop(DateTime startDate, DateTime endDate, int? cfopID)
        {
            var param = new Dapper.DynamicParameters();

            param.Add("InstallID", this.installAttributes.ClientId);
            param.Add("StartDate", startDate);
            param.Add("EndDate", endDate);
            // cfopID is always added, so a null value is sent as a null parameter rather than left
            // out.
            param.Add("CfopID", cfopID);
            
            return Query<ReportSaleByCfop>("ReportSaleByCfopList", param, logger);
        }
    }
}
