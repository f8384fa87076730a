/*
 * Carries one store record for ingestion: store keys, segment, legal and trade names, address
 * parts, phone, status and timestamps.
 */
using System;
namespace RalsaZo.Models.Partners.FourReal.Api
{
    public class StoreLoadIngestionRequest
    {
        public string cod_rede { get; set; }
        /// <summary>
        /// A string here, unlike Cod_Loja in CampaignMembershipRequest, which is an int.
        /// </summary>
        public string cod_loja { get; set; }
        public string loja_segmento { get; set; }
        public string loja_sub_segmento { get; set; }
        public string razao_social { get; set; }
        public string cnpj { get; set; }
        public string nome_fantasia { get; set; }
        public string logradouro { get; set; }
        public string endereco { get; set; }
        public string numero_rua { get; set; }
        public string complemento { get; set; }
        public string bairro { get; set; }
        public string cidade { get; set; }
        public string uf { get; set; }
        public string cep { get; set; }
        public string ddd { get; set; }
        public string telefone { get; set; }
        /// <summary>
        /// Non-nullable, so an unset value reads as DateTime.MinValue.
        /// </summary>
        public DateTime data_cadastro { get; set; }
        /// <summary>
        /// A string rather than bool, so its allowed values are not enforced here.
        /// </summary>
        public string flag_ativa { get; set; }
        public string contato { get; set; }
        public DateTime data_hora_atualizacao { get; set; }
    }
}
