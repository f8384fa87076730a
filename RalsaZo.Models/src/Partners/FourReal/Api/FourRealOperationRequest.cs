/*
 * Represents one line of a sales transaction as flat fields: opening and update timestamps,
 * network, store and transaction codes, item and customer data, a cancellation flag and payment
 * details, with quantities and amounts as decimals.
 */
using System;

namespace RalsaZo.Models.Partners.FourReal.Api
{
    public class FourRealOperationRequest
    {
        public DateTime data_hora_abertura_transacao { get; set; }
        public string cod_rede { get; set; }
        public string cod_loja { get; set; }
        public string cod_transacao { get; set; }
        public string id_item { get; set; }
        public string cpf_cnpj { get; set; }
        public string cod_cliente { get; set; }
        /// <summary>
        /// flag_cancelamento is a string rather than a bool, so the values it accepts are decided
        /// outside this type.
        /// </summary>
        public string flag_cancelamento { get; set; }
        public string Cod_Bar { get; set; }
        public string descricao_item { get; set; }
        public string id_transacao { get; set; }
        public string cod_meio_pagamento { get; set; }
        public string DescPaymentType { get; set; }
        /// <summary>
        /// parcela is a decimal like the amounts, not an integer count.
        /// </summary>
        public decimal parcela { get; set; }
        public decimal valor_unitario_pago { get; set; }
        public decimal quantidade { get; set; }
        public decimal valor_parcela { get; set; }
        public decimal valor_descontos { get; set; }
        public decimal TotalService { get; set; }
        public DateTime data_hora_atualizacao { get; set; }
    }
}
