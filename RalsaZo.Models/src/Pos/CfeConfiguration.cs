/*
 * Holds the CFe activation code, serial number, signature and brand as strings, along with a
 * nullable brand id.
 */
namespace RalsaZo.Models.Pos
{
    public class CfeConfiguration
    {
        public string CfeActivationCode { get; set; }
        public string CfeSerialNumber { get; set; }
        public string CfeSignature { get; set; }
        public string CfeBrand { get; set; }
        public int? CfeBrandID { get; set; }
    }
}
