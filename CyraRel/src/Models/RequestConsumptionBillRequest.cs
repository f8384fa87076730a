/*
 * Bill request for a bar tab number made by a user. It includes an optional client count and the
 * client's name, CPF, CNPJ, email and alias.
 */
namespace CyraRel.Models
{
    public class RequestConsumptionBillRequest : BaseRequest
    {
        public int BarTabNumber { get; set; }

        public long UserID { get; set; }

        /// <summary>
        /// Nullable, so an unset client count differs from zero.
        /// </summary>
        public long? ClientQuantity { get; set; }

        public string ClientName { get; set; }

        public string ClientCpf { get; set; }

        public string ClientCnpj { get; set; }

        public string ClientEmail { get; set; }

        public string ClientAlias { get; set; }
    }
}
