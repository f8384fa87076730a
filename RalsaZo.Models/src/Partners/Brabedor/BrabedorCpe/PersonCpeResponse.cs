/*
 * Flat model of a person lookup result; it has no logic, and most fields are strings.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Brabedor.BrabedorCpe
{
    public class PersonCpeResponse
    {
        public string cpf { get; set; }
        /// <summary>
        /// escolaridade, nomeTratamento, anoFalecimento and dataSituacaoCadastral are typed object,
        /// so their values stay untyped and a reader must check their runtime type before use.
        /// </summary>
        public object escolaridade { get; set; }
        public string nacionalidade { get; set; }
        public string cep { get; set; }
        public string sexo { get; set; }
        public string nome { get; set; }
        public object nomeTratamento { get; set; }
        /// <summary>
        /// dataNascimento stays a string, while dataAtualizacaoRegistro is a DateTime, so only the
        /// latter arrives as a date.
        /// </summary>
        public string dataNascimento { get; set; }
        public object anoFalecimento { get; set; }
        public string situacaoCadastral { get; set; }
        public object dataSituacaoCadastral { get; set; }
        public string uf { get; set; }
        public string logradouro { get; set; }
        public string complemento { get; set; }
        public string bairro { get; set; }
        public string nomeMae { get; set; }
        /// <summary>
        /// Non-nullable, so it reads DateTime.MinValue when not filled in.
        /// </summary>
        public DateTime dataAtualizacaoRegistro { get; set; }
        public string codSituacaoCadastralSas { get; set; }
        public string situacaoCadastralSas { get; set; }
        public string numeroLogradouro { get; set; }
        /// <summary>
        /// Items of comunicacoes are untyped objects with no model of their own.
        /// </summary>
        public List<object> comunicacoes { get; set; }
        public string cnpj { get; set; }
        public string razaoSocial { get; set; }
        public string nomeFantasia { get; set; }
    }
}
