/*
 * Document categories with lowercase snake_case names, so ToString returns that text directly.
 */
namespace RalsaZo.Models.Partners.QFlash
{
    public enum DocumentCategoryEnum
    {
        contrato_social = 0,
        ultima_alteracao_contratual = 1,
        declaracao_faturamento = 2,
        comprovante_endereco = 3,
        documento_identificacao = 4
    }
}
