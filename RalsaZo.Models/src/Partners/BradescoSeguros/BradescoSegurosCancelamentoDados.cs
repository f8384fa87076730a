namespace RalsaZo.Models.Partners.BradescoSeguros
{
    /// <summary>
    /// Dados bancários para devolução do prêmio efetivamente pago no
    /// cancelamento. Todos os campos são opcionais.
    /// </summary>
    public class BradescoSegurosCancelamentoDados
    {
        /// <summary>
        /// With no JsonProperty attributes, any serialization uses these property names as they
        /// stand.
        /// </summary>
        public string FormaRecebimentoCodigo { get; set; }
        public string Banco { get; set; }
        public string Agencia { get; set; }
        public string DigitoAgencia { get; set; }
        public string Conta { get; set; }
        public string DigitoConta { get; set; }
    }
}
