/*
 * Models replies about TED transfers. Bs2TedResponse echoes the request's payee, ownership flag
 * and amount, and adds an id, a protocol and a date held as text. Bs2TedEncontrado wraps one
 * Bs2Ted, whose date is a DateTime. All three types reach the destination bank through
 * favorecidoTed, contadestino and banco.
 */
using System;

namespace RalsaZo.Models.Partners.Bs2
{
    /// <summary>
    /// BS2 reply to a TED request. valor is a double, as in the request, so the cents round-trip.
    /// </summary>
    public class Bs2TedResponse
    {
        public string id { get; set; }
        public string protocolo { get; set; }
        public string dataTransacao { get; set; }
        public favorecidoTed favorecido { get; set; }
        public bool mesmaTitularidade { get; set; }
        public double valor { get; set; }

    }

    public class Bs2TedEncontrado
    {
        public Bs2Ted ted { get; set; }
    }

    public class Bs2Ted
    {
        public string id { get; set; }
        public int conta { get; set; }
        public favorecidoTed favorecido { get; set; }
        public double valor { get; set; }
        public int codigoFinalidade { get; set; }
        public DateTime dataTransacao { get; set; }

    }


    public class favorecidoTed
    {
        public string nome { get; set; }
        public string documento { get; set; }
        public contadestino contaDestino { get; set; }

    }

    public class contadestino
    {
        public banco banco { get; set; }
        /// <summary>
        /// Branch and account number are strings, so leading zeros survive, unlike the int fields
        /// in the statement types; only the bank code is numeric.
        /// </summary>
        public string agencia { get; set; }
        public string numero { get; set; }
    }

    public class banco
    {
        public int codigo { get; set; }
        public string nome { get; set; }
    }
}
