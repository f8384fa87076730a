/*
 * Holds a promotion record with its field names kept as they stand. Its items come both as the
 * ItemList string and as the ITENS list of Itens, where each Itens holds only a plu string.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Brarito.Informata
{
    public class Promotion
    {
        public int id_campanha { get; set; }
        public string descricao { get; set; }
        public int tipo_campanha { get; set; }
        public int qtde_leve { get; set; }
        public int qtde_ganhe { get; set; }
        public int qtde_maxima { get; set; }
        public int tipo_desconto { get; set; }
        /// <summary>
        /// This is a double, unlike the decimal amounts in the report models, so its values carry
        /// binary floating-point rounding.
        /// </summary>
        public double desconto { get; set; }
        public int categoria { get; set; }
        public string ItemList { get; set; }
        public List<Itens> ITENS { get; set; }
    }

    public class Itens
    {
        public string plu { get; set; }
    }
}
