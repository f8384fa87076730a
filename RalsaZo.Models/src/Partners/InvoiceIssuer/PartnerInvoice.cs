using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.InvoiceIssuer
{
    /// <summary>
    /// Full input for issuing one fiscal invoice.
    /// </summary>
    public class PartnerInvoice
    {
        /// <summary>
        /// Indica quando a nota fiscal vai ser gerada, se for false, não vai gerar a nota fiscal, pois, na api oficial, campo problabilidade.
        /// </summary>
        public bool Issue { get; set; }
        /// <summary>
        /// Data de emissão da nota fiscal, Formato -> YYYY-MM-DD.
        /// </summary>
        public DateTime? IssueDate { get; set; }
        /// <summary>
        /// Data de entrega do pedido.
        /// </summary>
        public DateTime? DeliveryDate { get; set; }
        /// <summary>
        /// Indica que a nota fiscal vai usar a data de entrega.
        /// </summary>
        public bool UseDeliveryHour { get; set; }
        /// <summary>
        /// Cadastro de empresa que está emitindo a nota fiscal.
        /// </summary>
        public PartnerPerson Company { get; set; }
        /// <summary>
        /// Cadastro do cliente que está comprando na loja.
        /// </summary>        
        public PartnerPerson Client { get; set; }
        /// <summary>
        /// Cadastro da transportadora.
        /// </summary>
        public PartnerPerson Carrier { get; set; }
        /// <summary>
        /// Item do pedido.
        /// </summary>
        public List<PartnerInvoiceItem> Items { get; set; }
        /// <summary>
        /// Transaçãoo do pedido.
        /// </summary>
        public List<PartnerInvoiceTransaction> Transactions { get; set; }
        /// <summary>
        /// Detalhes de entrega, que vai ser usada para transportar o pedido.
        /// </summary>
        public PartnerShippingDetail ShippingDetail { get; set; }
        /// <summary>
        /// Total dos produtos no pedido, dado está que vai realizar a transação. Formato -> 0.00
        /// </summary>
        public double ProductTotal { get; set; }
        /// <summary>
        /// Desconto que vai ser realizado de acordo com pedido, manifestação dos meio de pagamentos.
        /// </summary>
        public double Discount { get; set; }
        /// <summary>
        /// Frente que o cliente vai pagar para o produto ser transportado.
        /// </summary>
        public double Shipping { get; set; }
        /// <summary>
        /// Custos gerais do pedido. Formato -> 0.00
        /// </summary>
        public double GeneralTaxes { get; set; }
        /// <summary>
        /// Total do pedido de todos os pedidos e produtos, em contexto geral do pedido. Formato -> 0,00
        /// </summary>
        public double Total { get; set; }
        /// <summary>
        /// Imposto Federal. Formato -> 0,00
        /// </summary>
        public double? FederalTax { get; set; }
        /// <summary>
        /// Incportação de produtos que pode ser retornado. Formato -> 0.00
        /// </summary>
        public double? ImportTax { get; set; }
        /// <summary>
        /// Imposto Estadual. Formato -> 0,00
        /// </summary>
        public double? StateTax { get; set; }
        /// <summary>
        /// Imposto Municipal. Formato -> 0,00
        /// </summary>
        public double? MunicipalTax { get; set; }
        /// <summary>
        /// Imposto Geral. Formato -> 0,00
        /// </summary>
        public double? TotalTax { get; set; }
        /// <summary>
        /// Cpf ou Cnpj de quem fez a entrega do pedido caso a empresa ou o cliente queiram ter um registro fiscal.
        /// </summary>
        public string DeliveryCnpjCpf { get; set; }
        /// <summary>
        /// Informação adicional sobre o pedido caso a frase configurada no cadastro da empresa não seja o suficiente.
        /// </summary>
        public string AdditionalInformation { get; set; }
        /// <summary>
        /// Informação adiconal da taxa. Serve para Comercio Interestadual. Articulo 23 Inciso 11, Parte (i-d/ii)
        /// </summary>
        public string AdditionalInformationTax { get; set; }
    }
}
