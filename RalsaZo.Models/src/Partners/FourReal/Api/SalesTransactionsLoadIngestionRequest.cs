/*
 * Carries one sales transaction for ingestion: keys, open and close times, totals, flags, payment
 * and item fields, plus a list of sold products.
 */
using System.Collections.Generic;
using System;
namespace RalsaZo.Models.Partners.FourReal.Api
{
    public class SalesTransactionsLoadIngestionRequest
    {
        public string cod_transacao { get; set; }
        public string cod_rede { get; set; }
        public string cod_loja { get; set; }
        public int num_ticket { get; set; }
        public string cod_cliente { get; set; }
        public DateTime data_hora_abertura_transacao { get; set; }
        public DateTime data_hora_fechamento_transacao { get; set; }
        public decimal valor_total { get; set; }
        public decimal valor_descontos { get; set; }
        /// <summary>
        /// Both flags are strings, not bool, so their accepted values are not fixed here.
        /// </summary>
        public string flag_cancelamento { get; set; }
        public string flag_delivery { get; set; }
        public string origem_venda_delivery { get; set; }
        public int tempo_entrega { get; set; }
        public string cod_meio_pagamento { get; set; }
        public decimal valor_parcela { get; set; }
        /// <summary>
        /// These single-item fields sit beside ListaItensVendidos, and nothing here keeps the two
        /// in step.
        /// </summary>
        public string cod_item { get; set; }
        public decimal valor_unitario_pago { get; set; }
        /// <summary>
        /// Decimal, so fractional quantities such as 0.5 are allowed.
        /// </summary>
        public decimal quantidade { get; set; }
        public DateTime data_hora_atualizacao { get; set; }
        /// <summary>
        /// Has no initializer, so it is null until assigned.
        /// </summary>
        public List<ProductsSold> ListaItensVendidos { get; set; }
    }
}
