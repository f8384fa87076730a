/*
 * Holds one SKU record as flat properties: identifiers, active and kit flags, packaged and
 * unpackaged sizes, a creation date and commercial fields. Nothing here is computed or checked, so
 * a value such as CubicWeight stays whatever the caller assigns.
 */
using System;
namespace RalsaZo.Models.B2cIntegration.Vtex
{
    public class VtexSku
    {
        public int Id { get; set; }
        public int ProductId { get; set; }
        public bool IsActive { get; set; }
        public string Name { get; set; }
        public string RefId { get; set; }
        /// <summary>
        /// The packaged and plain sizes are float, not decimal, so they carry binary rounding.
        /// </summary>
        public float PackagedHeight { get; set; }
        public float PackagedLength { get; set; }
        public float PackagedWidth { get; set; }
        public float PackagedWeightKg { get; set; }
        public float Height { get; set; }
        public float Length { get; set; }
        public float Width { get; set; }
        public float WeightKg { get; set; }
        public float CubicWeight { get; set; }
        public bool IsKit { get; set; }
        public DateTime CreationDate { get; set; }
        public string MeasurementUnit { get; set; }
        public int UnitMultiplier { get; set; }
        public bool KitItensSellApart { get; set; }
        /// <summary>
        /// A null CommercialConditionId or RewardValue means no value was given, which is kept
        /// apart from zero.
        /// </summary>
        public int? CommercialConditionId { get; set; }
        public string EstimatedDateArrival { get; set; }
        public string ManufacturerCode { get; set; }
        public string ModalType { get; set; }
        public decimal? RewardValue { get; set; }
    }
}
