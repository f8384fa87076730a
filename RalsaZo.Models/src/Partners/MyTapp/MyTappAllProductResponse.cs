/*
 * Adds a success flag and a product list, null until assigned, to the base reply.
 */
using System.Collections.Generic;
namespace RalsaZo.Models.Partners.MyTapp
{
    public class MyTappAllProductResponse : MyTappApiBaseResponse
    {
        public bool success { get; set; }
        public List<ProductMyTapp> data { get; set; }
    }
}
