/*
 * Customer data of a sale order: id, CPF or CNPJ, name or company name, two phones, email, a
 * nullable birth date and sex. There is no logic.
 */
using System;
namespace RalsaZo.Models.B2cIntegration.LojaIntegrada
{
    public class LojaIntegradaSaleOrderCliente
    {
        public int id { get; set; }
        public string cpf { get; set; }
        public string cnpj { get; set; }
        public string nome { get; set; }
        public string razao_social { get; set; }
        public string telefone_celular { get; set; }
        public string telefone_principal { get; set; }
        public string email { get; set; }
        public DateTime? data_nascimento { get; set; }
        public string sexo { get; set; }
    }
}
