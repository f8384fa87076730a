/*
 * Estorno identifies a sale by id_vendapdv and cartao and holds one EstornoItem. An EstornoItem
 * can hold a further list of EstornoItem entries, nested to any depth.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Marka
{

    public class Estorno
    {
        public string id_vendapdv { get; set; }
        public string cartao { get; set; }
        public EstornoItem EstornoItem { get; set; }
    }
    public class EstornoItem
    {
        public string id_item { get; set; }
        public string codigoproduto { get; set; }
        public string quantidade { get; set; }
        public List<EstornoItem> itens { get; set; }
    }
}
