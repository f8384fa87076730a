using RalsaZo.Models.Common;

namespace RalsaZo.Models.Partners.QFlash
{
    /// <summary>
    /// Member names are lower case with underscores, so any code that turns them into strings with
    /// ToString yields these exact names; renaming a member changes that value.
    /// </summary>
    [IgnoreAngularGenerator]
    public enum PjDocumentCategoryEnum
    {
        /// <summary>
        /// Contrato social da Pessoa Jurídica
        /// </summary>
        contrato_social,

        /// <summary>
        /// Últiama alteração contratual da Pessoa Jurídica
        /// </summary>
        ultima_alteracao_contratual,

        /// <summary>
        /// Declaração de faturamento 03 últimos meses
        /// </summary>
        declaracao_faturamento
    }
}
