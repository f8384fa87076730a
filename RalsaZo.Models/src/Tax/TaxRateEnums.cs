using RalsaZo.Models.Common;
using System.ComponentModel;

namespace RalsaZo.Models.Tax
{
    /// <summary>
    /// Modalidade de determinação da Base de Cálculo do ICMS ST della tabela enum do UpApi.
    /// </summary>
    public enum IcmsSTTaxBasisModeEnum
    {
        /// <summary>
        /// Preço tabelado ou máximo sugerido
        /// </summary>
        [Description("Preço tabelado ou máximo sugerido")]
        PreçoTabeladoouMaximosugerido = 1,

        /// <summary>
        /// Lista Negativa (valor)
        /// </summary>
        [Description("Lista Negativa (valor)")]
        ListaNegativa = 2,

        /// <summary>
        /// Lista Positiva (valor)
        /// </summary>
        [Description("Lista Positiva (valor)")]
        ListaPositiva = 3,

        /// <summary>
        /// Lista Neutra (valor)
        /// </summary>
        [Description("Lista Neutra (valor)")]
        ListaNeutra = 4,

        /// <summary>
        /// Margem Valor Agregado(%)
        /// </summary>
        [Description("Margem Valor Agregado(%)")]
        MargemValorAgregado = 5,

        /// <summary>
        /// Pauta (valor)
        /// </summary>
        [Description("Pauta (valor)")]
        Pauta = 6,

        /// <summary>
        /// Valor da Operação
        /// </summary>
        [Description("Valor da Operação")]
        ValordaOperação = 7
    }

    /// <summary>
    /// Shares member names with IcmsSTTaxBasisModeEnum but not numbers: MargemValorAgregado is 1
    /// here and 5 there, so convert by name, not by value.
    /// </summary>
    public enum IcmsTaxBasisModeEnum
    {
        /// <summary>
        /// Margem Valor Agregado(%)
        /// </summary>
        [Description("Margem Valor Agregado(%)")]
        MargemValorAgregado = 1,

        /// <summary>
        /// Pauta (valor)
        /// </summary>
        [Description("Pauta (valor)")]
        Pauta = 2,

        /// <summary>
        /// Preço Tabelado Máx. (valor)
        /// </summary>
        [Description("Preço Tabelado Máx. (valor)")]
        PreçoTabeladoMax = 3,

        /// <summary>
        /// Valor da operação
        /// </summary>
        [Description("Valor da operação")]
        Valordaoperação = 4
    }


}
