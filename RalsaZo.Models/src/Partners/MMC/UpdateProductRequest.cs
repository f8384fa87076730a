/*
 * Carries one product's update: codes, name, prices, wholesale and stock quantities, sale type,
 * unit weight and status.
 */
namespace RalsaZo.Models.Partners.MMC
{
    public class UpdateProductRequest
    {
        public int plu { get; set; }
        public string unidade { get; set; }
        /// <summary>
        /// A long, so codes beyond int's 2,147,483,647 fit, but any leading zeros are lost.
        /// </summary>
        public long ean { get; set; }
        public string nome { get; set; }
        public decimal valor { get; set; }
        public decimal valorPromocao { get; set; }
        public decimal valorAtacado { get; set; }
        public decimal quantidadeAtacado { get; set; }
        public decimal quantidadeEstoqueAtual { get; set; }
        public decimal quantidadeEstoqueMinimo { get; set; }
        public string tipoDeVenda { get; set; }
        public int unidadeEmGramas { get; set; }
        public string situacao { get; set; }
        /// <summary>
        /// A string id sits beside the numeric plu, and nothing here links the two.
        /// </summary>
        public string id { get; set; }
    }
}
