/*
 * Models an order as general data, client, payment and a product list, plus the confirmation sent
 * back and a status record. The status record derives isSucess from its status text. The remaining
 * classes are plain holders of address, payment amounts and product lines.
 */
namespace RalsaZo.Models.Partners.DeliveryApps.JamesDelivery
{
    public class JamesDeliveryOrder
    {
        public JamesDeliveryGeneralData dadosGerais { get; set; }
        public JamesDeliveryClient cliente { get; set; }
        public JamesDeliveryPayment pagamento { get; set; }
        public System.Collections.Generic.List<JamesDeliveryProducts> lstProduto { get; set; }
    }
    public class JamesDeliveryGeneralData
    {
        public string clienteFidelidade { get; set; }
        public int indicVendaItensForaPrePed { get; set; }
        public int indicVendaManualItens { get; set; }
        public int indicAutorizaPrePed { get; set; }
        public string origemPrePed { get; set; }
        /// <summary>
        /// codPrePedido is a long here but a string in JamesDeliveryOrderConfirmation, so it must
        /// be converted when moving between the two.
        /// </summary>
        public long codPrePedido { get; set; }
        public System.DateTime dtPedido { get; set; }
    }
    public class JamesDeliveryAddress
    {
        public string CEP { get; set; }
        public string municipio { get; set; }
        public string UF { get; set; }
        public string bairro { get; set; }
        public string nomeLogradouro { get; set; }
        public string numLogradouro { get; set; }
        public string complLogradouro { get; set; }
    }
    public class JamesDeliveryPayment
    {
        public decimal total { get; set; }
        public decimal subTotal { get; set; }
        public decimal serviceFee { get; set; }
        public decimal deliveryFee { get; set; }
        public string paymentMethod { get; set; }
        public decimal discount { get; set; }
    }
    public class JamesDeliveryProducts
    {
        public long cProd { get; set; }
        public decimal qtde { get; set; }
        public decimal precoUnit { get; set; }
        public string dProd { get; set; }
        public int cPLU { get; set; }
        public string dUnidade { get; set; }
    }
    public class JamesDeliveryOrderConfirmation
    {
        public int codLoja { get; set; }
        public string tokenPartner { get; set; }
        public string codPrePedido { get; set; }
        public int situacao { get; set; }
        public string nSeqOpVenda { get; set; }
    }
    public class JamesDeliveryOrderStatus
    {
        public string token_partner { get; set; }
        public string pre_order_id { get; set; }
        public string confirmation_order_id { get; set; }
        public string status { get; set; }
        /// <summary>
        /// True only when status equals "delivered" ignoring case; for example, "Delivered" gives
        /// true and "pending" gives false.
        /// </summary>
        public bool isSucess
        {
            get
            {
                // The IsNullOrEmpty check runs first, so Equals is never called on null. The
                // comparison uses the current culture's case rules.
                return !string.IsNullOrEmpty(status) && status.Equals("delivered", System.StringComparison.CurrentCultureIgnoreCase);
            }
        }
    }
}
