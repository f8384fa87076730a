/*
 * Base response with a list of boletos in data.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.PicPay.Boleto
{
    public class BoletoListResponse : BoletoBaseResponse
    {
        public List<Boleto> data { get; set; }
    }
}
