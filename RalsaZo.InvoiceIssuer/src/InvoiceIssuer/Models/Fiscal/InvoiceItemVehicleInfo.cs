/*
 * Holds per-unit vehicle details for an invoice line, linked by InvoiceID and InvoiceItemID:
 * operation, color, chassis, serial and motor numbers, model years, paint type, VIN, condition,
 * brand-model code and restriction.
 */
namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    public class InvoiceItemVehicleInfo
    {
        public int InvoiceItemVehicleInfoID { get; set; }    
        public int InvoiceID { get; set; }    
        public int InvoiceItemID { get; set; }

        public int VehicleOperationID { get; set; }
        public int VehicleOperationCode { get; set; }
        public string Color { get; set; }
        public string ColorDescription { get; set; }
        public string VehicleChassis { get; set; }
        public string VehicleSerialNumber { get; set; }
        public string MotorNumber { get; set; }
        public string YearManufacturingModel { get; set; }
        public string YearManufacturing { get; set; }
        public string PaintingType { get; set; }

        /// <summary>
        /// Several attributes are stored as an ID and code pair. Both are plain ints, so unset ones
        /// read 0, and nothing here checks that the ID and the code agree.
        /// </summary>
        public int VehicleVINID { get; set; }
        public string VehicleVINCode { get; set; }

        public int VehicleConditionID { get; set; }
        public int VehicleConditionCode { get; set; }

        public string CodeBrandModel { get; set; }

        public int VehicleColorID { get; set; }
        public int VehicleColorCode { get; set; }

        public int VehicleRestrictionID { get; set; }
        public int VehicleRestrictionCode { get; set; }
    }
}
