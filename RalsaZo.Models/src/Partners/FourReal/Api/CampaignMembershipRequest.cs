/*
 * Carries one store's campaign membership: ticket figures, identity, contact and address strings,
 * and join and exit dates.
 */
using System;
namespace RalsaZo.Models.Partners.FourReal.Api
{
    public class CampaignMembershipRequest
    {
        public decimal ticketMedio { get; set; }
        public decimal ticket_Medio_3M { get; set; }
        public decimal menor_Ticket_3M { get; set; }
        public decimal maior_Ticket_3M { get; set; }
        /// <summary>
        /// A count, so it is an int while the ticket values beside it are decimal.
        /// </summary>
        public int numero_Ticket_3M { get; set; }
        public string nome { get; set; }
        public string Nome_Fantasia { get; set; }
        public string CNPJ { get; set; }
        /// <summary>
        /// An int here, while the ingestion requests hold cod_loja as a string.
        /// </summary>
        public int Cod_Loja { get; set; }
        public string cnae { get; set; }
        public string cod_ddd { get; set; }
        public string telefone { get; set; }
        public string email { get; set; }
        public string logradouro { get; set; }
        public string endereco { get; set; }
        public string complemento { get; set; }
        public string numero { get; set; }
        public string cep { get; set; }
        /// <summary>
        /// Non-nullable, so an unset join date reads as DateTime.MinValue.
        /// </summary>
        public DateTime dt_adesao { get; set; }
        public string tokenCampamha { get; set; }
        /// <summary>
        /// Nullable, so null can stand for no exit date, unlike dt_adesao.
        /// </summary>
        public DateTime? dt_exclusao { get; set; }
        public string url_do_site { get; set; }
    }
}
