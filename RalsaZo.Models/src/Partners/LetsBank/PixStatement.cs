using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.LetsBank
{
    /// <summary>
    /// Extrato do dia com todas as informações do dia PIX
    /// </summary>
    public class PixStatement
    {
        /// <summary>
        /// Soma das entradas durante o dia
        /// </summary>
        public string cashIn { get; set; }
        /// <summary>
        /// Soma das saídas durante o dia
        /// </summary>
        public string cashOut { get; set; }
        /// <summary>
        /// Data do dia
        /// </summary>
        public DateTime date { get; set; }
        /// <summary>
        /// Data no formato estendido com hora final do dia
        /// </summary>
        public DateTime dateEnd { get; set; }
        /// <summary>
        /// Data no formato estendido com hora inicial do dia
        /// </summary>
        public DateTime dateStart { get; set; }
        /// <summary>
        /// Saldo do dia
        /// </summary>
        public decimal dayBalance { get; set; }
        /// <summary>
        /// Por se tratar de um extrato semelhante ao da conta, foi necessário 
        /// criar um id para que seja possível o controle de paginação 
        /// no front do cliente
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// Histórico das movimentações diárias
        /// </summary>
        public List<Posting>? postings { get; set; }
    }

    /// <summary>
    /// Histórico de movimentação de extrato diário PIX
    /// </summary>
    public class Posting
    {
        /// <summary>
        /// Categoria da transação
        /// </summary>
        public string? category { get; set; }
        /// <summary>
        /// Data da transação
        /// </summary>
        public DateTime date { get; set; }
        /// <summary>
        /// Descrição da transação
        /// </summary>
        public string? description { get; set; }
        /// <summary>
        /// Tipo de operação de movimentação
        /// </summary>
        public int historic { get; set; }
        /// <summary>
        /// Natureza da trasação D para débito
        /// e C para crédito
        /// </summary>
        public string? nature { get; set; }
        /// <summary>
        /// Identificador gerado pela LB
        /// </summary>
        public int sourceId { get; set; }
        /// <summary>
        /// Status da transação
        /// </summary>
        public string? status { get; set; }
        /// <summary>
        /// Valor bruto da transação
        /// </summary>
        public decimal value { get; set; }
    }
}
