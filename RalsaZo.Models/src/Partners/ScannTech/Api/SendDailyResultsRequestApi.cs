/*
 * Wraps one CierresDiarios under cierresDiarios, so the daily totals serialize one level down;
 * amounts are doubles and the sales date is plain text.
 */
namespace RalsaZo.Models.Partners.ScannTech.Api
{
    public class SendDailyResultsRequestApi
    {
        public CierresDiarios cierresDiarios { get; set; }
    }

    public class CierresDiarios
    {
        public double montoVentaLiquida { get; set; }
        public double montoCancelaciones { get; set; }
        public int cantidadMovimientos { get; set; }
        public string fechaVentas { get; set; }
        public int cantidadCancelaciones { get; set; }
    }
}
