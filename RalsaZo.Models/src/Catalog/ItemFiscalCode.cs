/*
 * Holds extra fiscal details for an item, typed by ItemFiscalCodeTypeID. Anvisa, weapon, ANP fuel
 * and vehicle fields sit side by side and are nullable where optional. Nothing here checks that
 * only the fields matching the type are filled.
 */
using System.Collections.Generic;
using RalsaZo.Models.Fiscal;

namespace RalsaZo.Models.Catalog
{
    public class ItemFiscalCode
    {
        public int ItemFiscalCodeID { get; set; }
        public int ItemID { get; set; }
        public int ItemFiscalCodeTypeID { get; set; }
        public ItemFiscalCodeType ItemFiscalCodeType { get; set; }
        public string AnvisaCode { get; set; }
        public string AnvisaExemptionMotive { get; set; }
        public decimal? MaxSaleValue { get; set; }
        public int? WeaponType { get; set; }
        public string WeaponDescription { get; set; }
        public string ANPProductCode { get; set; }
        public string ANPProductDescription { get; set; }
        /// <summary>
        /// These are nullable decimals, so null means not given and is kept apart from zero.
        /// </summary>
        public decimal? GLPPercentage { get; set; }
        public decimal? NationalNaturalGasPercentage { get; set; }
        public decimal? ImportedNaturalGasPercentage { get; set; }
        public decimal? StartingValue { get; set; }
        public decimal? BiodieselBlend { get; set; }
        public int? VehicleTypeID { get; set; }
        public int? VehicleSpecieID { get; set; }
        /// <summary>
        /// The engine, weight, traction and axis values are free strings, not numbers.
        /// </summary>
        public string EnginePower { get; set; }
        public string CylinderCapacity { get; set; }
        public string WeightLiquid { get; set; }
        public string WeightGross { get; set; }
        public string MaximumTractionCapacity { get; set; }
        public string LengthBetweenAxis { get; set; }
        public int? VehicleMaximumCapacity { get; set; }
        public int? VehicleFuellTypeID { get; set; }
        /// <summary>
        /// Null until assigned.
        /// </summary>
        public List<ItemFuelOrigin> ItemFuelOrigins { get; set; }
        /// <summary>
        /// These Code fields sit beside the matching ID fields above, and nothing here keeps the
        /// two in step.
        /// </summary>
        public int? VehicleSpecieCode { get; set; }
        public int? VehicleTypeCode { get; set; }
        public int? VehicleFuellCode { get; set; }
    }
}
