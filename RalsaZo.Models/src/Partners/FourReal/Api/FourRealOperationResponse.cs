/*
 * Groups four ingestion lists for products, payment methods, clients and operations, where each
 * operation entry reuses FourRealOperationRequest. ProductsSold is a separate flat row for one
 * sold item.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.FourReal.Api
{
    public class FourRealOperationResponse
    {
        /// <summary>
        /// None of the lists is initialised, so each is null until assigned.
        /// </summary>
        public List<ProductsLoadIngestionRequest> ListProductsIngestion { get; set; }
        public List<PaymentMethodsLoadIngestionRequest> ListPaymentMethodsIngestion { get; set; }
        public List<ClientLoadIngestionRequest> ListClientIngestion { get; set; }
        public List<FourRealOperationRequest> ListOperationIngestion { get; set; }
    }

    public class ProductsSold
    {
        /// <summary>
        /// ProductsSold keeps numeric ids and string codes for store, transaction and item side by
        /// side.
        /// </summary>
        public int id_item { get; set; }
        public int id_loja { get; set; }
        public int id_transacao { get; set; }
        public int id_produto { get; set; }
        public string cod_rede { get; set; }
        public string cod_loja { get; set; }
        public string cod_transacao { get; set; }
        public string cod_item { get; set; }
        public decimal valor_unitario_pago { get; set; }
        public decimal quantidade { get; set; }
        public DateTime data_hora_atualizacao { get; set; }
    }
}
