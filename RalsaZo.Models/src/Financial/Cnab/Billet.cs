/*
 * Holds the fields read from one detail segment of a CNAB return line. The constructor creates
 * Controle and Servico so the parsers in FileReturn can write into them at once. Favorecido,
 * Credito and Endereco stay null until a parser assigns them, and segment A and B lines fill
 * different ones, so code reading a slip must check them for null. Money amounts here are floats,
 * while Credit uses doubles.
 */
using System;

namespace RalsaZo.Models.Financial.Cnab
{
    public class Billet
    {
        public Billet()
        {
            Controle = new Control();
            Servico = new Service();
        }

        public Control Controle { get; set; }
        public Service Servico { get; set; }
        public Favored Favorecido { get; set; }
        public Credit Credito { get; set; }
        public Address Endereco { get; set; }

        public string Informacao2 { get; set; }
        public string CodigoFinalidadeDoc { get; set; }
        public string CodigoFinalidadeTED { get; set; }
        public string CodigoFinalidadeComplementar { get; set; }
        public string CNAB { get; set; }

        public DateTime DataVencimento { get; set; }
        public float ValorDocumento { get; set; }
        public float ValorAbatimento { get; set; }
        public float ValorDesconto { get; set; }
        public float ValorMora { get; set; }
        public float ValorMulta { get; set; }
        public DateTime Horario { get; set; }
        public int CodigoHistoricoCredito { get; set; }

        public string Protocol { get; set; }
        public string Autenticacao { get; set; }
        public int Aviso { get; set; }

        public string Ocorrencias { get; set; }
    }
}
