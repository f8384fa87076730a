/*
 * Data shapes for Loja Integrada replies, with no logic of their own. Each list response pairs a
 * shared Meta block with an objects list, and that list holds full product details, changed
 * products or grades. Notification carries a code and a message. Property names keep the
 * lowercase, Portuguese form of the fields, so renaming one changes which field it binds to under
 * name-based mapping.
 */
using RalsaZo.Models.Common;
using System.Collections.Generic;

namespace RalsaZo.Models.B2cIntegration.LojaIntegrada
{
    [IgnoreAngularGenerator]
    public class LIProductResponse
    {
        public Meta meta { get; set; }
        public List<LojaIntegradaItemDetail> objects { get; set; }
    }


    [IgnoreAngularGenerator]
    public class LIDeltaProductResponse
    {
        public Meta meta { get; set; }
        public List<DeltaProduct> objects { get; set; }
    }

    [IgnoreAngularGenerator]
    public class DeltaProduct
    {
        /// <summary>
        /// id and id_externo are nullable, so a missing value arrives as null rather than 0.
        /// </summary>
        public int? id { get; set; }
        public int? id_externo { get; set; }
        /// <summary>
        /// pai is typed object, so it takes whatever shape arrives and callers must check its type
        /// before use.
        /// </summary>
        public object pai { get; set; }
        public string sku { get; set; }
        public string gtin { get; set; }
        public string referencia_externa { get; set; }
        public string nome { get; set; }
        public string slug { get; set; }
        public string tipo { get; set; }
        public bool removido { get; set; }
        public string resource_uri { get; set; }
        /// <summary>
        /// filhos is a list of strings, not of DeltaProduct, so child entries come through as text.
        /// </summary>
        public List<string> filhos { get; set; }
    }


    // Loja Integrada Notification
    [IgnoreAngularGenerator]
    public class Notification
    {
        public string code { get; set; }
        public string message { get; set; }
    }


    [IgnoreAngularGenerator]
    public class LojaIntegradaGradeListResponse
    {
        public Meta meta { get; set; }
        public List<LojaIntegradaGrade> objects { get; set; }
    }

    [IgnoreAngularGenerator]
    public class LojaIntegradaGrade
    {
        public int id { get; set; }
        /// <summary>
        /// id_externo is object here but int? on DeltaProduct, so the two cannot be compared
        /// without conversion.
        /// </summary>
        public object id_externo { get; set; }
        public string nome { get; set; }
        public string nome_visivel { get; set; }
        public string resource_uri { get; set; }
    }
}
