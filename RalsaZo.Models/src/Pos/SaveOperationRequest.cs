/*
 * Sends one operation as JSON from a PDV identified by install, PDV ID and key. It can also carry
 * client JSON, an emission code, two additional texts, an IsContigency flag, and a contingency
 * date and reason.
 */
namespace RalsaZo.Models.Pos
{
    public class SaveOperationRequest
    {
        public int InstallID { get; set; }
        public int PdvID { get; set; }
        public string PdvKeyControl { get; set; }
        public string OperationJson { get; set; }
        public int EmissionCode { get; set; }
        public string AdditionalInformation { get; set; }
        public string AdditionalInformationTax { get; set; }
        public bool IsContigency { get; set; }
        public string ContingencyDateTime { get; set; }
        public string ContingencyReason { get; set; }
        public string ClientJson { get; set; }
    }
}
