/*
 * Describes a consumer lookup reply as one optional section per lettered action, plus a top-level
 * coderro and msgerro. Each section also carries its own coderro and msgerro, so an error can
 * belong to the whole reply or to a single action. These codes are int inside sections but string
 * at the top level. Almost every other value is a string, including prices, dates and flags, so
 * callers must parse them before doing arithmetic or comparisons.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Marka
{
    /// <summary>
    /// Respuesta de consumidor request
    /// </summary>
    public class BuscaConsumidorResponse
    {
        public string acoesfidelizacao { get; set; }
        /// <summary>
        /// A section missing from the reply stays null, so check each one before reading its
        /// fields.
        /// </summary>
        public acao_A_Cadastro acao_A_cadastro { get; set; }
        public acao_B_Ticket_De_Ofertas acao_B_Ticket_de_Ofertas { get; set; }
        public acao_C_Campanha acao_C_campanha { get; set; }
        public acao_D_Mensagem acao_D_mensagem { get; set; }
        public acao_E_Listadeofertas acao_E_ListadeOfertas { get; set; }
        public acao_F_Desconto acao_F_desconto { get; set; }
        public acao_G_Cupomdesconto acao_G_Cupomdesconto { get; set; }
        public acao_H_Saldo acao_H_saldo { get; set; }
        /// <summary>
        /// The top-level code is a string, unlike the int coderro inside each section, so compare
        /// each against a value of the matching type.
        /// </summary>
        public string coderro { get; set; }
        public string msgerro { get; set; }
    }

    /// <summary>
    /// Customer data section where every field is text, including dates and the bloqueado value;
    /// retornoGenerico adds an open-ended set of extra values.
    /// </summary>
    public class acao_A_Cadastro
    {
        public string nome { get; set; }
        public string cartao { get; set; }
        public string cpf { get; set; }
        public string rg { get; set; }
        public string cnpj { get; set; }
        public string nomeportador { get; set; }
        public string grupo { get; set; }
        public string sexo { get; set; }
        public string datanascimento { get; set; }
        public string estadocivil { get; set; }
        public string telresidencial { get; set; }
        public string telcelular { get; set; }
        public string telcomercial { get; set; }
        public string email { get; set; }
        public string profissao { get; set; }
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
        public string senha { get; set; }
        public string fontedados { get; set; }
        public Retornogenerico retornoGenerico { get; set; }
        public string urltotem { get; set; }
        public string participafidelidade { get; set; }
        public string tokenvalido { get; set; }
        public string msgconformidade { get; set; }
        /// <summary>
        /// This is an int here, while BuscaConsumidorResponse.coderro is a string; if it is never
        /// assigned it reads 0.
        /// </summary>
        public int coderro { get; set; }
        public string msgerro { get; set; }
    }

    /// <summary>
    /// Holds an array rather than a List; each Item offers five positional string slots, and
    /// nothing in this code gives them a fixed meaning.
    /// </summary>
    public class Retornogenerico
    {
        public Item[] item { get; set; }
    }

    public class Item
    {
        public string retorno1 { get; set; }
        public string retorno2 { get; set; }
        public string retorno3 { get; set; }
        public string retorno4 { get; set; }
        public string retorno5 { get; set; }
    }

    public class acao_B_Ticket_De_Ofertas
    {
        public string url_ticketdeofertas { get; set; }
        public int coderro { get; set; }
        public string msgerro { get; set; }
    }

    /// <summary>
    /// Holds a list of produtoTicket entries, whereas Ofertaspromocao holds a single
    /// Produtopromocao rather than a list.
    /// </summary>
    public class ofertasTicket
    {
        public List<produtoTicket> produtoTicket { get; set; }
    }

    /// <summary>
    /// Price, discounted value and discount are all strings, so they must be parsed before any
    /// arithmetic.
    /// </summary>
    public class produtoTicket
    {
        public string codigoexterno { get; set; }
        public string codigointerno { get; set; }
        public string descricao { get; set; }
        public string preco { get; set; }
        public string valorcomdesconto { get; set; }
        public string desconto { get; set; }
    }

    /// <summary>
    /// Carries its own string coderro and msgerro alongside the product codes and description.
    /// </summary>
    public class Produtohabito
    {
        public string coderro { get; set; }
        public string msgerro { get; set; }
        public string codigoexterno { get; set; }
        public string codigointerno { get; set; }
        public string descricao { get; set; }
    }

    public class Ofertaspromocao
    {
        public Produtopromocao produtoPromocao { get; set; }
    }

    public class Produtopromocao
    {
        public string codigoexterno { get; set; }
        public string codigointerno { get; set; }
        public string descricao { get; set; }
        public string preco { get; set; }
        public string valorcomdesconto { get; set; }
        public string desconto { get; set; }
    }

    public class acao_C_Campanha
    {
        /// <summary>
        /// Html de campaña.
        /// </summary>
        public string url_campanha { get; set; } 
        public int coderro { get; set; }
        public string msgerro { get; set; }
    }

    public class acao_D_Mensagem
    {
        public string tipomensagem { get; set; }
        public string txtmensagem { get; set; }
        public int coderro { get; set; }
        public string msgerro { get; set; }
    }

    public class acao_E_Listadeofertas
    {
        public string cdigointerno { get; set; }
        public string ean { get; set; }
        public string descricao { get; set; }
        public string preco { get; set; }
        public string valorcomdesconto { get; set; }
        public string imagem { get; set; }
        public string msgpromocional { get; set; }
        public int coderro { get; set; }
        public string msgerro { get; set; }
    }

    /// <summary>
    /// Both discount fields are decimal, unlike the string prices elsewhere; if they are never
    /// assigned they read 0, the same as an explicit zero discount.
    /// </summary>
    public class acao_F_Desconto
    {
        /// <summary>
        /// SKU del producto.
        /// </summary>
        public string cod_interno { get; set; }

        /// <summary>
        /// Código EAN del producto.
        /// </summary>
        public string cod_externo { get; set; }        
        /// <summary>
        /// Configurable una lista de porcentajes de descuento en el Core para que el cliente elija uno.
        /// </summary>
        public decimal descontosobrepercentual { get; set; }

        /// <summary>
        /// Este campo debe ser enviado con descuento deseado en la compra
        /// </summary>
        public decimal descontosobrevalor { get; set; }
        public int coderro { get; set; }
        public string msgerro { get; set; }
    }

    /// <summary>
    /// Has the same product code and discount fields as acao_F_Desconto, plus numcupom.
    /// </summary>
    public class acao_G_Cupomdesconto
    {
        /// <summary>
        /// SKU del producto.
        /// </summary>
        public string cod_interno { get; set; }

        /// <summary>
        /// Código EAN del producto.
        /// </summary>
        public string cod_externo { get; set; }
        public string numcupom { get; set; }
        public decimal descontosobrepercentual { get; set; }
        public decimal descontosobrevalor { get; set; }
        public int coderro { get; set; }
        public string msgerro { get; set; }
    }
}
