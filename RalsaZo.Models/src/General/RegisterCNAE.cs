/*
 * One CNAE code and description tied to a RegisterLeadID, flagged when main.
 */
namespace RalsaZo.Models.General
{
    public class RegisterCNAE
    {
        public int RegisterLeadID { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public bool IsMain { get; set; }
    }
}
