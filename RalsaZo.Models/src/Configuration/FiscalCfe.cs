/*
 * Holds Cfe settings: a UseCfe switch, model, brand and serial number, activation code, signature,
 * default CFOP id and observation, plus HasCfeEmission.
 */
namespace RalsaZo.Models.Configuration
{
    public class FiscalCfe
    {
        public int CrtID { get; set; }
        public bool UseCfe { get; set; }
        public string CfeModel { get; set; }
        public string CfeBrand { get; set; }
        public int CfeDefaultCfopID { get; set; }
        public string CfeActivationCode { get; set; }
        public string CfeSerialNumber { get; set; }
        public string CfeSignature { get; set; }
        public string CfeDefaultObservation { get; set; }
        public bool HasCfeEmission { get; set; }
    }
}
