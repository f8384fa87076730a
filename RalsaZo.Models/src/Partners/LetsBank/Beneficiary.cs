/*
 * Holds a beneficiary record in strings and one plain bool, so active reads false when it is never
 * set.
 */
namespace RalsaZo.Models.Partners.LetsBank
{
    public class Beneficiary
    {
        public string hash { get; set; }
        public bool active { get; set; }
        public string status { get; set; }
        public string name { get; set; }
        public string corporateName { get; set; }
        /// <summary>
        /// Typed as object, so callers must check or convert it before treating it as text.
        /// </summary>
        public object fantasyName { get; set; }
        public string type { get; set; }
        public string cnpjOrCpf { get; set; }
        public string agreementId { get; set; }
    }
}
