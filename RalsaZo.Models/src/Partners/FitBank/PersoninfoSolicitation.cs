using System.Collections.Generic;

namespace RalsaZo.Models.Partners.FitBank
{
    /// <summary>
    /// Classe de Retorno do Pedido de Informações
    /// </summary>
    public class PersoninfoSolicitation
    {
        /// <summary>
        /// Número do CPF da Pessoa
        /// </summary>
        public string TaxNumber { get; set; }

        /// <summary>
        /// Status da Pessoa
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// Lista com as Informações da Pessoa
        /// </summary>
        public List<PersonInfo> PersonInfos { get; set; }
    }

  }
