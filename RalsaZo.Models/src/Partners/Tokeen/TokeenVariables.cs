/*
 * Defines three data shapes: a menu entry carrying store product, category and config data; a
 * credentials record whose IsTokenExpired flag is computed from expiresIn on each read; and an
 * obligation with typed dates and a float total.
 */
using RalsaZo.Models.UpStore;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Tokeen
{
    public class TokeenMenuItem
    {
        public RalsaZo.Models.UpStore.UpStoreEnum UpStoreID { get; set; }
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public string RedirectLink { get; set; }
        public string Image { get; set; }
        public bool IsSignature { get; set; }
        public PartnersEnum? PartnerID { get; set; }
        public string ConfigJson { get; set; }

        #region [ Upstore Propriedades ]
        public int UpstoreMenuCategoryID { get; set; }
        public decimal Price { get; set; }
        public int SignatureNumber { get; set; }
        public int UpStoreOrderStatus { get; set; }
        public List<UpStoreProduct> UpStoreProduct { get; set; }
        public UpstoreMenuCategory UpstoreMenuCategory { get; set; }
        public UpstoreConfig UpstoreConfig { get; set; }
        #endregion
    }

    public class ConfigAuth
    {
        public string cnpjAncora { get; set; }
        public int duePeriod { get; set; }
        public string email { get; set; }
        public string password { get; set; }
        public string accessToken { get; set; }
        public DateTime? expiresIn { get; set; }

        /// <summary>
        /// JsonIgnore keeps this computed flag out of serialized JSON, so only expiresIn itself is
        /// stored.
        /// </summary>
        [JsonIgnore]
        public bool IsTokenExpired {
            get {
                // A missing expiry counts as expired.
                if (expiresIn == null)
                    return true;
                DateTime nowDate = DateTime.Now;
                // Expired from the exact expiry moment: with expiresIn at 10:00, at 09:59 the
                // difference is -1 minute (false), at 10:00 it is 0 (true). Subtract ignores
                // DateTimeKind, so expiresIn must be in local time like DateTime.Now.
                return nowDate.Subtract((DateTime)expiresIn).TotalMinutes >= 0;
            }
        }
    }

    public class Obligation
    {
        public string ExternalCode { get; set; }
        public string CNPJ { get; set; }
        public string CPF { get; set; }
        public string PurchaseIdentifierCode { get; set; }
        public string Type { get; set; }
        public DateTime DueDate { get; set; }
        public float TotalValue { get; set; }
        public string Description { get; set; }
        public string Identification { get; set; }
        public DateTime PurchateDate { get; set; }
        public DateTime PaymentDate { get; set; }
    }
}
