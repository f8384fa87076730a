/*
 * Bill request result with flags for an invalid bar tab, consumption or user. It also flags a CPF,
 * CNPJ or email that failed validation.
 */
namespace CyraRel.Models
{
    public class RequestConsumptionBillResponse : BaseResponse
    {
        public bool ErrorInvalidBarTab { get; set; }

        public bool ErrorInvalidConsumption { get; set; }

        public bool ErrorInvalidUser { get; set; }

        public bool ErrorInvalidCpf { get; set; }

        public bool ErrorInvalidCnpj { get; set; }

        public bool ErrorInvalidEmail { get; set; }
    }
}
