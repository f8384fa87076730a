/*
 * One CNAE code and description tied to a CNPJ, flagged when main.
 */
namespace RalsaZo.Models.General
{
    public class CnpjDataCNAE
    {
        public string Cnpj { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public bool IsMain { get; set; }
    }
}
