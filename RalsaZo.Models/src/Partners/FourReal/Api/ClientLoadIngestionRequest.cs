/*
 * Carries one customer record for ingestion: store keys, identity, contacts, address parts, the
 * last purchase and the record's timestamps.
 */
using System;
namespace RalsaZo.Models.Partners.FourReal.Api
{
    public class ClientLoadIngestionRequest
    {
        public string cod_rede { get; set; }
        public string cod_loja { get; set; }
        public string nome_cliente { get; set; }
        public string cpf_cnpj { get; set; }
        public string e_mail { get; set; }
        public string telefone { get; set; }
        public string telefone_2 { get; set; }
        /// <summary>
        /// Every DateTime here is non-nullable, so any date left unset reads as DateTime.MinValue
        /// rather than null.
        /// </summary>
        public DateTime data_cadastro { get; set; }
        public DateTime data_nascimento { get; set; }
        /// <summary>
        /// Defaults to 0 when unset, which cannot be told apart from a real purchase of zero.
        /// </summary>
        public decimal valor_ultima_compra { get; set; }
        public DateTime data_ultima_compra { get; set; }
        public string genero { get; set; }
        public string tipo_endereco { get; set; }
        public string endereco { get; set; }
        public string numero_rua { get; set; }
        public string complemento { get; set; }
        public string bairro { get; set; }
        public string cidade { get; set; }
        public string uf { get; set; }
        public string cep { get; set; }
        public DateTime data_hora_atualizacao { get; set; }
        public string ddd { get; set; }
        public string logradouro { get; set; }
        /// <summary>
        /// Kept as a string, like cod_rede and cod_loja, so leading zeros survive.
        /// </summary>
        public string cod_cliente { get; set; }
    }
}
