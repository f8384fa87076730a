/*
 * Describes one obligation with text ids, CNPJs, a CPF, description and payment term, text dates
 * and a float amount.
 */
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Partners.Tokeen
{
    [IgnoreAngularGenerator]
    public class TokeenObrigacaofinanceira
    {
        public string codigoExterno { get; set; }
        public string codigoIdentificadorDaCompra { get; set; }
        public string tipo { get; set; }
        /// <summary>
        /// Dates are plain strings, so their format is whatever the caller writes into them.
        /// </summary>
        public string dataVencimento { get; set; }
        /// <summary>
        /// A float keeps only about seven significant digits.
        /// </summary>
        public float valor { get; set; }
        public string cnpjCliente { get; set; }
        public string cnpjAncora { get; set; }
        public string descricao { get; set; }
        public string identificacao { get; set; }
        public string dataCompra { get; set; }
        public string cpfUsuarioComprador { get; set; }
        public string PrazoPagamento { get; set; }
    }
}
