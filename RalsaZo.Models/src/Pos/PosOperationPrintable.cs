/*
 * Text-only view for printing a POS operation. It holds company header data, the operation's
 * identity, and two preformatted blocks of values.
 */
namespace RalsaZo.Models.Pos
{
    public class PosOperationPrintable
    {
        public string CompanyOfficialName { get; set; }
        public string CompanyCnpj { get; set; }
        public string CompanyIe { get; set; }

        /// <summary>
        /// The company address comes split into two preformatted lines.
        /// </summary>
        public string CompanyAddressFirstPart { get; set; }
        public string CompanyAddressSecondPart { get; set; }
        public string CompanyPhone { get; set; }

        public string PosOperationID { get; set; }
        public string PosOperationDate { get; set; }
        public string PosID { get; set; }
        public string PosName { get; set; }
        public string OperatorName { get; set; }
        public string PosOperationTypeName { get; set; }
        public string OfflineID { get; set; }

        /// <summary>
        /// Each of these holds one whole preformatted block, not a list.
        /// </summary>
        public string CalculatedValues { get; set; }
        public string DifferentValues { get; set; }
    }
}
