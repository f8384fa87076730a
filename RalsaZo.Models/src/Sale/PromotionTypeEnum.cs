using System.ComponentModel;

namespace RalsaZo.Models.Sale
{
    /// <summary>
    /// Descriptions are the labels shown to users, while member names are English; the two differ,
    /// so change labels only in the attribute.
    /// </summary>
    public enum PromotionTypeEnum
    {
        /// <summary>
        /// Leve x Pague y.
        /// </summary>
        [Description("Leve x Pague y")]
        PayLess = 1,

        /// <summary>
        /// Leve x Ganhe y.
        /// </summary>
        [Description("Leve x Ganhe y")]
        Gift = 2,

        /// <summary>
        /// Valor fixo na compra de 1 unidade.
        /// </summary>
        [Description("Desconto R$")]
        DiscountValue = 3,

        /// <summary>
        /// Leve x Desconto %.
        /// </summary>
        [Description("Leve x Desconto %")]
        DiscountPercentage = 4,

        /// <summary>
        /// Valor por x unidade compradas.
        /// </summary>
        [Description("Leve x Pague R$")]
        Price = 5
    }
}
