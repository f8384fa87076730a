/*
 * Payload and result shapes for the fidelity service: balance and token responses, the customer
 * update record and the sale message. A sale is built from venda, a list of itens wrappers, each
 * vendaitem, and an optional envioGenerico. Request types such as InsertSaleMarka and
 * UpdateClientMarka embed these next to a FidelityAccount.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Marka
{
    /// <summary>
    /// Holds decimal figures, with vantagemacumulada as text. Like the token responses and
    /// ValidDiscountResponse, it pairs an int coderro with a msgerro string.
    /// </summary>
    public class acao_H_Saldo
    {
        public decimal saldodisponivel { get; set; }
        public decimal saldototal { get; set; }
        public decimal creditovenda { get; set; }
        public string vantagemacumulada { get; set; }
        public int coderro { get; set; }
        public string msgerro { get; set; }
    }
    public class GeraTokenResponse
    {
        public string token { get; set; }
        public string msgerro { get; set; }
        public int coderro { get; set; }
    }
    /// <summary>
    /// Has the same shape as GeraTokenResponse but is kept as its own type.
    /// </summary>
    public class ValidateTokenResponse
    {
        public string token { get; set; }
        public string msgerro { get; set; }
        public int coderro { get; set; }
    }
    /// <summary>
    /// Holds only a CPF and a Phone, and MarkaClient pairs it with a FidelityAccount.
    /// </summary>
    public class FidelityClient
    {
        public string CPF { get; set; }
        public string Phone { get; set; }
    }
    /// <summary>
    /// Sent as UpdateClientMarka.UpdateClient. estadocivil and profissao are int and default to 0
    /// when not set, while every other property is a string that defaults to null.
    /// </summary>
    public class atualizaCadastro
    {
        public string nome { get; set; }
        public string cartao { get; set; }
        public string cpf { get; set; }
        public string rg { get; set; }
        /// <summary>
        /// A string like cpf, so all fourteen digits and leading zeros are kept.
        /// </summary>
        public string cnpj { get; set; }
        public string nomeportador { get; set; }
        public string sexo { get; set; }
        public string grupo { get; set; }
        public string datanascimento { get; set; }
        public int estadocivil { get; set; }
        public string telresidencial { get; set; }
        public string telcomercial { get; set; }
        public string telcelular { get; set; }
        public string email { get; set; }
        public int profissao { get; set; }
        public string clientedesde { get; set; }
        public string tipocliente { get; set; }
        public string endereco { get; set; }
        public string numero { get; set; }
        public string bairro { get; set; }
        public string complemento { get; set; }
        public string cidade { get; set; }
        public string estado { get; set; }
        public string cep { get; set; }
        public string cartaotitular { get; set; }
        public string bloqueado { get; set; }
        public string motivo { get; set; }
        public string dataalteracao { get; set; }
        public string adesao { get; set; }
        public string codatendente { get; set; }
        public string tokencadastro { get; set; }
        public string senha { get; set; }
        public string fontedados { get; set; }
        public string canal { get; set; }
    }
    /// <summary>
    /// Five string slots with no fixed meaning in this code, and each vendaitem can carry one set
    /// of them.
    /// </summary>
    public class envioGenerico
    {
        public string param1 { get; set; }
        public string param2 { get; set; }
        public string param3 { get; set; }
        public string param4 { get; set; }
        public string param5 { get; set; }
    }
    /// <summary>
    /// Every property is a string, so whatever fills them decides how numbers are formatted, and
    /// serializers write them as JSON strings, not numbers.
    /// </summary>
    public class vendaitem
    {
        public string id_item { get; set; }
        public string produto { get; set; }
        public string codigoproduto { get; set; }
        public string quantidade { get; set; }
        public string valorbruto { get; set; }
        public string descontovalor { get; set; }
        public string valorliquido { get; set; }
        public string ean { get; set; }
        public string estoque { get; set; }
        public string pontuar { get; set; }
        public string canalvendas { get; set; }
        public string atributo1 { get; set; }
        public string atributo2 { get; set; }
        public string atributo3 { get; set; }
        public string atributo4 { get; set; }
        public string atributo5 { get; set; }
        public string atributo6 { get; set; }
        public string atributo7 { get; set; }
        public string atributo8 { get; set; }
        public string atributo9 { get; set; }
        public string atributo10 { get; set; }
        public string atributo11 { get; set; }
        public string atributo12 { get; set; }
        public string atributo13 { get; set; }
        public string codatendente { get; set; }
        public envioGenerico envioGenerico { get; set; }
    }
    /// <summary>
    /// Wraps a single vendaitem, so a List&lt;itens&gt; serializes as an array of objects, each
    /// holding one vendaitem key, rather than as a flat array of items.
    /// </summary>
    public class itens
    {
        public vendaitem vendaitem { get; set; }
    }
    /// <summary>
    /// The sale header sent inside InsertSaleMarka. As in vendaitem, every scalar property is a
    /// string, and the line items sit in itens.
    /// </summary>
    public class venda
    {
        public string id_vendapdv { get; set; }
        public string datahora { get; set; }
        public string cartao { get; set; }
        public string valortotalbruto { get; set; }
        public string descontototalvalor { get; set; }
        public string valortotalliquido { get; set; }
        public string valor_resgate { get; set; }
        public string cupomfiscal { get; set; }
        public string cupomdesconto { get; set; }
        public string formapagamento { get; set; }
        public string indicador { get; set; }
        public string codatendente { get; set; }
        public string codvendedor { get; set; }
        public string idcliente { get; set; }
        public string pontostotal { get; set; }
        public string token_resgate { get; set; }
        public List<itens> itens { get; set; }
    }
}
