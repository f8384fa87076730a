namespace RalsaZo.Models.Partners.FitBank
{
    /// <summary>
    /// Classe de Retorno de Informações da Pessoa
    /// </summary>
    public class PersonInfo
    {
        /// <summary>
        /// Informação do Tipo de Pessoa
        /// </summary>
        public int PersonInfoType { get; set; }

        /// <summary>
        /// Informação de Valor da Pessoa
        /// </summary>
        public string PersonInfoValue { get; set; }

        /// <summary>
        /// Status da Pessoa
        /// </summary>
        public string Status { get; set; }
    }


}
