/*
 * Holds one page of a bank statement: opening and closing balances with blocked amounts, overdraft
 * terms, and the list of movements. The inicio, limite and total fields describe the paging. Each
 * movement may name a sender and a payee.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Bs2
{
    public class Bs2BankStatement
    {
        public Saldo saldo { get; set; }
        public ChequeEspecial chequeEspecial { get; set; }
        public List<Movimentacao> movimentacoes { get; set; }
        public int inicio { get; set; }
        public int limite { get; set; }
        public int total { get; set; }
    }
    public class Saldo
    {
        /// <summary>
        /// Balances and movement amounts are float, which keeps about seven significant digits. For
        /// example, 123456.78 is stored as 123456.78125, so cents can drift on large values.
        /// </summary>
        public float inicial { get; set; }
        public float final { get; set; }
        public Bloqueado bloqueado { get; set; }
    }
    public class Bloqueado
    {
        public float por24Horas { get; set; }
        public float por48Horas { get; set; }
        public float acima { get; set; }
        public float judicial { get; set; }
    }

    public class Movimentacao
    {
        public DateTime movimentadoEm { get; set; }
        public string descricao { get; set; }
        public string descricaoAbreviada { get; set; }
        public float valor { get; set; }
        public int tipoMovimentacao { get; set; }
        public int tipoCategoria { get; set; }
        public string documento { get; set; }
        public string observacao { get; set; }
        public string protocolo { get; set; }
        public Remetente remetente { get; set; }
        public Favorecido favorecido { get; set; }
    }

    public class Favorecido
    {
        /// <summary>
        /// nome and documento are typed object, so they hold whatever the deserializer produces for
        /// those keys; Remetente types the same keys as string.
        /// </summary>
        public object nome { get; set; }
        public object documento { get; set; }
        public string nomeBanco { get; set; }
        public int banco { get; set; }
        /// <summary>
        /// Branch and account are ints here, so leading zeros are dropped; for example, 0001
        /// becomes 1.
        /// </summary>
        public int agencia { get; set; }
        public int conta { get; set; }
    }


    public class ChequeEspecial
    {
        public double taxaJuros { get; set; }
        public double valorLimite { get; set; }
        public string vencimento { get; set; }
        public double iof { get; set; }
        public double juros { get; set; }
        public double cet { get; set; }
        public int diasUtilizacao { get; set; }
    }

    public class Remetente
    {
        public string nome { get; set; }
        public string documento { get; set; }
        public int banco { get; set; }
        public int agencia { get; set; }
        public int conta { get; set; }
    }
}
