using Recipient = RalsaZo.Models.Carrier.Loggi.Recipient;
using System.Collections.Generic;


namespace RalsaZo.Models.Carrier.Mandae
{
    /// <summary>
    /// Every measurement is a string, so units and number formatting are up to the caller; the
    /// response-side ItemDimensions uses float instead.
    /// </summary>
    [Common.IgnoreAngularGenerator]
    public class Dimensions
    {
        /// <summary>
        /// Altura (em centímetros)
        /// </summary>
        public string height { get; set; }
        /// <summary>
        /// Largura (em centímetros)
        /// </summary>
        public string width { get; set; }
        /// <summary>
        /// Comprimento (em centímetros)
        /// </summary>
        public string length { get; set; }
        /// <summary>
        /// Peso (em Kg)
        /// </summary>
        public string weight { get; set; }
    }

    /// <summary>
    /// One physical package; declaredValue is a double, so sums of several volumes can pick up
    /// small rounding errors.
    /// </summary>
    [Common.IgnoreAngularGenerator]
    public class Volume
    {
        public double declaredValue { get; set; }
        public Dimensions dimensions { get; set; }
    }

    [Common.IgnoreAngularGenerator]
    public class Sku
    {
        public string skuId { get; set; }
        public string description { get; set; }
        public string ean { get; set; }
        public double price { get; set; }
        public int quantity { get; set; }
    }

    /// <summary>
    /// The type comment lists the accepted values; other strings are passed through unchecked.
    /// </summary>
    [Common.IgnoreAngularGenerator]
    public class Invoice
    {
        public string id { get; set; }
        public string key { get; set; }
        /// <summary>
        /// Tipo de nota "sale" ou "tranfer"
        /// </summary>
        public string type { get; set; }
    }

    /// <summary>
    /// Lower-case property names match the JSON field names directly under Newtonsoft's default
    /// mapping, so renaming a property changes the wire name.
    /// </summary>
    [Common.IgnoreAngularGenerator]
    public class Item
    {
        public List<Volume> volumes { get; set; }
        public List<Sku> skus { get; set; }
        public Invoice invoice { get; set; }

        /// <summary>
        /// ID do ítem
        /// </summary>
        public string trackingId { get; set; }

        /// <summary>
        /// ID DO OE Vtex
        /// </summary>
        public string partnerItemId { get; set; }

        /// <summary>
        /// Observações sobre o ítem
        /// </summary>
        public string observation { get; set; }
        /// <summary>
        /// This Recipient type is not declared in this namespace, so it must resolve from another
        /// one.
        /// </summary>
        public Recipient recipient { get; set; }

        /// <summary>
        /// Id do serviço contratado
        /// </summary>
        public string shippingService { get; set; }
        public List<ValueAddedService> valueAddedServices { get; set; }
        public string channel { get; set; }
        public string store { get; set; }
        public double totalValue { get; set; }
        public double totalFreight { get; set; }
        public string reference { get; set; }
        /// <summary>
        /// Kept as untyped objects here, while the response reads qrCodes as a string array.
        /// </summary>
        public List<object> qrCodes { get; set; }
        public string platform { get; set; }
        public string inputChannel { get; set; }
    }
}
