/*
 * Adds account identity and contact strings to LinkerBaseModel; cnpj, cpf and document coexist and
 * nothing here picks one.
 */
namespace RalsaZo.Models.Partners.Linker
{
    public class LinkerAccount : LinkerBaseModel
    {
        public string cnpj { get; set; }
        public string cpf { get; set; }
        public string companyZipCode { get; set; }
        public string phoneNumber { get; set; }
        public string document { get; set; }
        public string email { get; set; }
    }
}
