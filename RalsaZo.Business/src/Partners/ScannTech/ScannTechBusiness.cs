/*
 * Prepares data for the ScannTech client and forwards it. Promotions are narrowed to those
 * touching given barcodes, sales get a normalized date and rounded amounts, and daily closings are
 * rounded and timestamped. The two send paths share one Redis entry per client id:
 * SendDailyResultsRequest stores the current time there, and SendSalesRequest reads it. A
 * cancellation dated before the last closing send is then moved to the current time.
 */
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners.ScannTech;
using RalsaZo.Models.Partners.ScannTech.Api;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using RalsaZo.Business.Configuration;
using RalsaZo.Models.Configuration;
using CompanyConfiguration = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyConfiguration;

namespace RalsaZo.Business.Partners.ScannTech
{
    public class ScannTechBusiness
    {
        ILogger logger;

        /// <summary>
        /// This key template is filled with InstallAttributes.ClientId, and the entry lives 1440
        /// minutes, which is 24 hours.
        /// </summary>
        const string CACHE_KEY_VALIDATION = "ScanntechCierresDiarios_{0}";
        const int EXPIRATION_MINUTES_CACHE_VALIDATION = 1440;

        private readonly CompanyConfiguration companyConfiguration;
        private readonly ScannTechApiClient apiClient;

        public ScannTechBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            InstallAttributes = installAttributes;
            this.logger = logger;
            companyConfiguration = new CompanyConfigurationBusiness(installAttributes, logger).Get(1, false);
            apiClient = new ScannTechApiClient(this.logger);
        }
        InstallAttributes InstallAttributes;
        /// <summary>
        /// Wraps each raw promotion in ScannTechPromotion and keeps it when any condition product's
        /// barcode is in itemBarcodeList. It then clears the raw list and sets total to the kept
        /// count, so 5 returned promotions with 2 matches give total 2. An empty barcode list keeps
        /// none, and a null result is returned unchanged.
        /// </summary>
        public GetPromotionsResponseApi GetPromotionsRequest(int scannTechCompanyID, List<string> itemBarcodeList)
        {
            var result = apiClient.GetPromotionsApi(scannTechCompanyID);
            if (result != null)
            {
                var promotionList = new List<ScannTechPromotion>();
                foreach (var promotion in result.results)
                {
                    var scannTechPromotion = new ScannTechPromotion(promotion);
                    if (scannTechPromotion.ConditionProducts.Any(x => itemBarcodeList.Contains(x.BarCode)))
                    {
                        promotionList.Add(scannTechPromotion);
                    }
                }
                result.promotionList = promotionList;
                result.results = null;
                result.total = result.promotionList.Count();
            }
            return result;
        }

        public SendSalesResponseApi SendSalesRequest(int scannTechCompanyID, SendSalesRequestApi request)
        {
            // fecha must match day/month/year hour:minute:second exactly, or ParseExact throws
            // before anything is sent.
            var saleDate = DateTime.ParseExact(request.movimiento.fecha, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);

            if (request.movimiento.cancelacion)
            {
                var cacheKey = string.Format(CACHE_KEY_VALIDATION, InstallAttributes.ClientId);
                var lastDailyResultsSent = RedisHelper.GetCache<string>(logger, cacheKey);
                // The cached value was written with DateTime.ToString and is read with
                // DateTime.Parse, both under the current culture. Example: with a closing sent at
                // 22:00, a cancellation dated 15:30 that day is re-dated to now. With no cached
                // value, the date is kept.
                if (lastDailyResultsSent != null && saleDate < DateTime.Parse(lastDailyResultsSent))
                {
                    saleDate = InstallAttributes.GetNow();
                }
            }

            // Zeroes seconds and milliseconds and keeps Kind, so 15:30:47 becomes 15:30:00.
            saleDate = new DateTime(saleDate.Year, saleDate.Month, saleDate.Day, saleDate.Hour, saleDate.Minute, 0, 0, saleDate.Kind);
            // zz yields the signed hour offset, such as -03, and the appended "00" makes it -0300.
            request.movimiento.fecha = saleDate.ToString("yyyy-MM-ddTHH:mm:ss.fffzz") + "00";
            RoundNumericFields(request.movimiento);
            return apiClient.SendSalesApi(request, scannTechCompanyID);
        }

        public SendDailyResultsResponseApi SendDailyResultsRequest(int scannTechCompanyID, SendDailyResultsRequestApi request)
        {
            RoundNumericFields(request.cierresDiarios);
            var cacheKey = string.Format(CACHE_KEY_VALIDATION, InstallAttributes.ClientId);
            // The timestamp is stored before the API call, so it is set even if the send then
            // fails.
            RedisHelper.SetCache(logger, cacheKey, InstallAttributes.GetNow().ToString(), TimeSpan.FromMinutes(EXPIRATION_MINUTES_CACHE_VALIDATION));
            return apiClient.SendDailyResultsApi(request, scannTechCompanyID);
        }


        /// <summary>
        /// Math.Round to two places uses banker's rounding by default, so an exact decimal midpoint
        /// goes to the even digit: 2.345 gives 2.34 and 2.355 gives 2.36. Null pagos or detalles
        /// lists are skipped, and quantities are rounded too.
        /// </summary>
        private void RoundNumericFields(Movimiento movimiento)
        {
            if (movimiento == null)
            {
                return;
            }
            movimiento.total = Math.Round(movimiento.total, 2);
            movimiento.cotizacion = Math.Round(movimiento.cotizacion, 2);
            movimiento.recargoTotal = Math.Round(movimiento.recargoTotal, 2);
            movimiento.descuentoTotal = Math.Round(movimiento.descuentoTotal, 2);

            if (movimiento.pagos != null)
            {
                foreach (var pago in movimiento.pagos)
                {
                    pago.importe = Math.Round(pago.importe, 2);
                    pago.cotizacion = Math.Round(pago.cotizacion, 2);
                }
            }
            
            if (movimiento.detalles != null)
            {
                foreach (var detalle in movimiento.detalles)
                {
                    detalle.importe = Math.Round(detalle.importe, 2);
                    detalle.recargo = Math.Round(detalle.recargo, 2);
                    detalle.cantidad = Math.Round(detalle.cantidad, 2);
                    detalle.descuento = Math.Round(detalle.descuento, 2);
                    detalle.importeUnitario = Math.Round(detalle.importeUnitario, 2);
                }
            }            
        }

        /// <summary>
        /// Only these two amounts are rounded, and a null object is ignored.
        /// </summary>
        private void RoundNumericFields(CierresDiarios cierresDiarios)
        {            
            if (cierresDiarios == null)
            {
                return;
            }
            cierresDiarios.montoVentaLiquida = Math.Round(cierresDiarios.montoVentaLiquida, 2);
            cierresDiarios.montoCancelaciones = Math.Round(cierresDiarios.montoCancelaciones, 2);
        }
    }
}
