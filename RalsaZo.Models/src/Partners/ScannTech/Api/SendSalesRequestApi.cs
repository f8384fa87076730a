/*
 * Request body for sending one sale: SendSalesRequestApi wraps a Movimiento, which carries header
 * totals, a list of Pago payments and a list of Detalle lines. Amounts, rates and quantities are
 * double, so sums over many lines can show small binary rounding differences. Dates and codes are
 * plain strings whose format is left to the code that fills them.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.ScannTech.Api
{
    public class SendSalesRequestApi
    {
        public Movimiento movimiento { get; set; }
    }

    public class Pago
    {
        public double importe { get; set; }
        public double cotizacion { get; set; }
        public string codigoMoneda { get; set; }
        public int codigoTipoPago { get; set; }
        public string documentoCliente { get; set; }
        public string codigoTarjeta { get; set; }
        public string bin { get; set; }
        public string ultimosDigitosTarjeta { get; set; }
        public string numeroAutorizacion { get; set; }
    }

    public class Detalle
    {
        public double importe { get; set; }
        public double recargo { get; set; }
        /// <summary>
        /// Quantity is a double, so fractional quantities fit.
        /// </summary>
        public double cantidad { get; set; }
        public double descuento { get; set; }
        public string codigoBarras { get; set; }
        public string codigoArticulo { get; set; }
        public double importeUnitario { get; set; }
        public string descripcionArticulo { get; set; }
        public string clasificacionDescuento { get; set; }
    }

    public class Movimiento
    {
        public string fechaCancelacion { get; set; }
        public string fecha { get; set; }
        public List<Pago> pagos { get; set; }
        public double total { get; set; }
        public string numero { get; set; }
        public List<Detalle> detalles { get; set; }
        public double cotizacion { get; set; }
        /// <summary>
        /// This flag is a separate bool from the fechaCancelacion string, and nothing in this type
        /// keeps the two consistent.
        /// </summary>
        public bool cancelacion { get; set; }
        public string codigoMoneda { get; set; }
        public double recargoTotal { get; set; }
        public double descuentoTotal { get; set; }
        public int codigoCanalVenta { get; set; }
        public string documentoCliente { get; set; }
        public string descripcionCanalVenta { get; set; }
    }
}
