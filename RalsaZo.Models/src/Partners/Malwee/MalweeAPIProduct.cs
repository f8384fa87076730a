/*
 * Holds a product record with Portuguese-named fields, all strings except one decimal price.
 * Product in the same namespace has a parallel set of English-named properties.
 */
namespace RalsaZo.Models.Partners.Malwee
{
    public class MalweeAPIProduct
    {
        public string material { get; set; }
        public string ean { get; set; }
        public string ncm { get; set; }
        public string descricaoMaterial { get; set; }
        public string descricaoCor { get; set; }
        public string tamanho { get; set; }
        /// <summary>
        /// precoLiquido is the only numeric field and uses decimal to keep exact decimal digits.
        /// </summary>
        public decimal precoLiquido { get; set; }
        public string linhaDeProduto { get; set; }
        public string artigo { get; set; }
        public string genero { get; set; }
        public string faixa { get; set; }
        public string descricaoColecao { get; set; }
        public string marca { get; set; }
        public string complementoArtigo { get; set; }
    }
}
