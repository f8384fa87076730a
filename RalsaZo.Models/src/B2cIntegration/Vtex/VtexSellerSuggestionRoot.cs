/*
 * Models one page of VTEX seller SKU suggestions. Data lists the suggestions, and Range gives
 * Total together with the From and To bounds of the page. Each suggestion carries seller and
 * account ids, a status, a type, timestamps, the offered product content, and match attempts with
 * scores and optional denial details. The product content repeats AvailableQuantity and Pricing,
 * so the same values can appear at two levels.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.B2cIntegration.Vtex
{
    public class VtexSellerSuggestionRoot
    {
        public List<VtexSellerSuggestion> Data { get; set; }
        public VtexSellerSuggestionRange Range { get; set; }
    }

    public class VtexSellerSuggestionRange
    {
        public int Total { get; set; }
        public int From { get; set; }
        public int To { get; set; }
    }

    public class VtexSellerSuggestion
    {
        public string SellerId { get; set; }
        public string SellerName { get; set; }
        public string LatestVersionId { get; set; }
        public string AccountName { get; set; }
        public string AccountId { get; set; }
        public string ItemId { get; set; }
        public string Status { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// Observation is typed object and holds whatever shape arrives; callers must check its
        /// type.
        /// </summary>
        public object Observation { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public VtexSellerProduct Content { get; set; }
        public List<VtexSellerMatch> Matches { get; set; }
        /// <summary>
        /// A nullable quantity keeps "not given" (null) apart from a real 0.
        /// </summary>
        public int? AvailableQuantity { get; set; }
        public VtexSellerPricing Pricing { get; set; }
    }

    public class VtexSellerMatch
    {
        public string MatchId { get; set; }
        public string MatcherId { get; set; }
        public float Score { get; set; }
        /// <summary>
        /// SkuRef and ProductRef are typed object, so their content has no fixed shape here.
        /// </summary>
        public object SkuRef { get; set; }
        public object ProductRef { get; set; }
        /// <summary>
        /// DenialInfo is a reference that nothing here requires, so code reading reason or when
        /// must allow for null.
        /// </summary>
        public VtexSellerDenialInfo DenialInfo { get; set; }
        public bool DoneByUser { get; set; }
    }

    public class VtexSellerDenialInfo
    {
        public string reason { get; set; }
        public DateTime when { get; set; }
        public string reviser { get; set; }
    }

    public class VtexSellerProduct
    {
        public string ProductName { get; set; }
        public string ProductId { get; set; }
        public string ProductDescription { get; set; }
        public string BrandName { get; set; }
        public string SkuName { get; set; }
        /// <summary>
        /// Height, Width and Length are ints while WeightKg is decimal, so only the weight can be
        /// fractional.
        /// </summary>
        public int Height { get; set; }
        public int Width { get; set; }
        public int Length { get; set; }
        public decimal WeightKg { get; set; }
        public string RefId { get; set; }
        public string EAN { get; set; }
        /// <summary>
        /// SellerStockKeepingUnitId is an int, while ProductId and the suggestion's ItemId are
        /// strings.
        /// </summary>
        public int SellerStockKeepingUnitId { get; set; }
        public string CategoryFullPath { get; set; }
        /// <summary>
        /// SKU and product specifications hold the same fieldName/fieldValue pair but use separate
        /// types, so lists of the two are not interchangeable.
        /// </summary>
        public List<VtexSellerSkuspecification> SkuSpecifications { get; set; }
        public List<VtexSellerProductspecification> ProductSpecifications { get; set; }
        public List<VtexSellerImage> Images { get; set; }
        public string MeasurementUnit { get; set; }
        public int UnitMultiplier { get; set; }
        public int? AvailableQuantity { get; set; }
        public VtexSellerPricing Pricing { get; set; }
    }

    public class VtexSellerSkuspecification
    {
        public string fieldName { get; set; }
        public string fieldValue { get; set; }
    }

    public class VtexSellerProductspecification
    {
        public string fieldName { get; set; }
        public string fieldValue { get; set; }
    }

    public class VtexSellerImage
    {
        public string imageName { get; set; }
        public string imageUrl { get; set; }
    }

}
