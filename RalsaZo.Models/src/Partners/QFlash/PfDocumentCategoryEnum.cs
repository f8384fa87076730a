using RalsaZo.Models.Common;

namespace RalsaZo.Models.Partners.QFlash
{
    /// <summary>
    /// Member names are lower case with underscores, so any code that turns them into strings with
    /// ToString yields these exact names; renaming a member changes that value.
    /// </summary>
    [IgnoreAngularGenerator]
    public enum PfDocumentCategoryEnum
    {
        /// <summary>
        /// Comprovante endereço do PF responsável
        /// </summary>
        comprovante_endereco,

        /// <summary>
        /// Documento foro pessoal frente e verso PF associado
        /// </summary>
        documento_identificacao
    }
}
