/*
 * Holds one invoice line: item references, quantities and money amounts, classification codes, tax
 * results in InvoiceItemTaxList, and optional groups for batches, weapons, vehicles, fuel, imports
 * and service classification. Its only computed member is IsCfopST, which tests TaxCfopCode
 * against a fixed list; callers set everything else. Money fields mix double and decimal
 * (Subtotal, the fragmentation values, DiscountPercentage and MaxSaleValue are decimal), so
 * arithmetic across them needs explicit conversion. List members have no initializer and are null
 * until assigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    public class InvoiceItem
    {
        public int InvoiceItemID { get; set; }
        public int InvoiceID { get; set; }
        public long OriginKey { get; set; }
        public int ItemID { get; set; }
        public int ItemGridID { get; set; }
        public int? ItemUnitID { get; set; }
        public string Name { get; set; }
        public int? TaxItemTypeID { get; set; }
        public string TaxItemTypeName { get; set; }
        public Double Amount { get; set; }
        public Double Value { get; set; }
        public Double Total { get; set; }
        public Double Discount { get; set; }
        public decimal Subtotal { get; set; }
        public bool InFragmentation { get; set; }
        public decimal FragmentationValue { get; set; }
        public decimal FragmentationQuantity { get; set; }
        public int NcmID { get; set; }
        public string NcmCode { get; set; }
        public int? TaxCfopID { get; set; }
        public string TaxCfopCode { get; set; }
        public Double? Shipping { get; set; }
        public Double? GeneralTaxes { get; set; }
        public Double? Insurance { get; set; }
        public decimal DiscountPercentage { get; set; }
        /// <summary>
        /// Plain bool next to DiscountPercentage. Nothing here applies the percentage to Discount
        /// or Total, so whichever caller reads this flag must do that calculation.
        /// </summary>
        public bool ApplyDiscountPercentage { get; set; }        
        public int? CstDigit { get; set; }
        public int? IsService { get; set; }
        public Double FederalTax { get; set; }
        public Double ImportTax { get; set; }
        public Double StateTax { get; set; }
        public Double TotalTax { get; set; }
        public Double MunicipalTax { get; set; }
        public int NcmExCode { get; set; }
        public int? CestCodeID { get; set; }
        public string CestCode { get; set; }
        public int InvoiceItemSequencial { get; set; }
        public string PurchaseOrderNumber { get; set; }
        public int? PurchaseOrderItemNumber { get; set; }
        public int TempID { get; set; }
        public Item Item { get; set; }
        public ItemUnit ItemUnit { get; set; }
        public List<InvoiceItemTax> InvoiceItemTaxList { get; set; }
        public string InternalCode { get; set; }
        public string GTIN { get; set; }
        public bool IsReturnCFOP { get; set; }
        /// <summary>
        /// Evaluated on every read: it builds a new array and checks TaxCfopCode for an exact,
        /// case-sensitive string match. So 5405 returns true, while 5101, a formatted 5.405 or a
        /// code padded with spaces returns false. A null TaxCfopCode also yields false, since the
        /// array lookup compares with default equality and does not throw on null. Adding or
        /// removing a code means editing this literal list.
        /// </summary>
        public bool IsCfopST
        {
            get
            {
                return new string[] { "1401", "1403", "1406", "1407", "1408", "1409", "1410", "1411", "1414", "1415", "2401", "2403", "2406", "2407", "2408", "2409", "2410", "2411", "2414", "2415", "5401", "5402", "5403", "5405", "5408", "5409", "5410", "5411", "5412", "5413", "5414", "5910", "5922", "6401", "6402", "6403", "6404", "6408", "6409", "6410", "6411", "6412",
                "6413","6414","6415","6922", "6119", "6120"
                }.Contains(TaxCfopCode);
            }
        }
        /// <summary>
        /// Unlike IsCfopST, IsCfopSale is a stored nullable flag and is not derived from
        /// TaxCfopCode, so setting one does not affect the other.
        /// </summary>
        public bool? IsCfopSale { get; set; }
        public int Order { get; set; }
        public bool HasWarnings { get; set; }
        public bool? IsTip { get; set; }
        public double? IPIDev { get; set; }
        public int QtditemIpiDev { get; set; }
        public string BenefitCode { get; set; }
        public int? ItemFiscalCode { get; set; }
        public int? FiscalProductCode { get; set; }
        public List<InvoiceItemBatchInfo> BacthInfo { get; set; }
        public String AnvisaCode { get; set; }
        public String AnvisaExemptionMotive { get; set; }
        public decimal? MaxSaleValue { get; set; }
        public List<InvoiceItemWeaponInfo> WeaponInfo { get; set; }
        public int? WeaponType { get; set; }
        public string WeaponDescription { get; set; }


        #region Veículos
        /// <summary>
        /// Per-unit vehicle details live in this object, while the vehicle type, species, power,
        /// weights and fuel fields below sit directly on the item. The two are set independently.
        /// </summary>
        public InvoiceItemVehicleInfo VehicleInfo { get; set; }

        public int VehicleTypeID { get; set; }
        public int VehicleTypeCode { get; set; }
        public int VehicleSpecieID { get; set; }
        public int VehicleSpecieCode { get; set; }        
        public string EnginePower { get; set; }
        public string CylinderCapacity { get; set; }
        public string WeightLiquid { get; set; }
        public string WeightGross { get; set; }
        public string MaximumTractionCapacity { get; set; }
        public string LengthBetweenAxis { get; set; }
        public int VehicleMaximumCapacity { get; set; }

        public int VehicleFuellTypeID { get; set; }
        public int VehicleFuellCode { get; set; }
        #endregion

        #region Fuel
        public string ANPProductCode { get; set; }
        public string ANPProductDescription { get; set; }
        public double? GLPPercentage { get; set; }
        public double? NationalNaturalGasPercentage { get; set; }
        public double? ImportedNaturalGasPercentage { get; set; }
        public double? StartingValue { get; set; }
        public double? BiodieselBlend { get; set; }

        public List<ItemFuelOrigin> ItemFuelOrigins { get; set; }
        #endregion

        #region medicamentos
        public string AuthorizationCode { get; set; }
        #endregion
        #region combustiveis solidos metalurgica
        public double? QuantityFuelBilled { get; set; }
        public string ConsumptionUF { get; set; }

        #endregion

        #region Importação
        /// <summary>
        /// ItemImport can hold several import declarations for one line, each with its own
        /// additions. ImportCustomsExpenses and ImportIOF sit on the item itself rather than on
        /// each declaration.
        /// </summary>
        public List<InvoiceItemImport> ItemImport { get; set; }
        public Double? ImportCustomsExpenses { get; set; }
        public Double? ImportIOF { get; set; }
        public double? Heigth { get; set; }
        public double? Length { get; set; }
        public double? Width { get; set; }

        #endregion

        #region "Info Encapsulamento de medicamento"
        public string ConstructionCode { get; set; }
        public string ArtCode { get; set; }
        public string CeiNumber { get; set; }
        public string RegistrationCode { get; set; }
        public string EncapsulationNFCode { get; set; }
        #endregion

        #region Items Servicos (NBS)

        public string TaxClassificationCode { get; set; }
        public string OriginalTaxClassificationCode { get; set; }

        /// <summary>
        /// Both IDs are non-nullable, so an item without a service classification reads 0 here
        /// while the matching code strings stay null.
        /// </summary>
        public int OriginalTaxClassificationID { get; set; }
        public int TaxClassificationID { get; set; }
        #endregion
    }
}
