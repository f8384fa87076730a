/*
 * XML message models for a ticket and title-registration exchange. Create wraps a TicketRequest
 * built from entries, an expiry and a system string. TicketResponse returns a ticket with the
 * retCode and message from BaseResponse. RegistraTituloRequest sends a Dto that also carries a
 * ticket string. RegistraTituloResponse returns a status, an error text, and convenio, pagador and
 * titulo child objects. With XmlSerializer, property names without XmlElement attributes become
 * element names, so renaming any property changes the XML.
 */
using RalsaZo.Models.Common;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace RalsaZo.Models.Partners.Galrator
{
    [XmlRoot(ElementName = "create")]
    [IgnoreAngularGenerator]
    public class Create
    {
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create Create before it fills
        /// the properties. Without this constructor, serializing this type fails.
        /// </summary>
        public Create()
        {
        }

        /// <summary>
        /// Builds the nested TicketRequest in one step. entryData is stored by reference as dados,
        /// so later changes to that list also show in the request.
        /// </summary>
        public Create(List<Entry> entryData, int expiracao, string sistema)
        {
            TicketRequest = new TicketRequest
            {
                dados = entryData,
                expiracao = expiracao,
                sistema = sistema
            };
        }

        /// <summary>
        /// Serialized as an element named TicketRequest, since no attribute renames it.
        /// </summary>
        public TicketRequest TicketRequest { get; set; }
    }

    [IgnoreAngularGenerator]
    public class TicketResponse : BaseResponse
    {
        /// <summary>
        /// ticket is the only field TicketResponse adds to BaseResponse.
        /// </summary>
        public string ticket { get; set; }
    }

    [IgnoreAngularGenerator]
    public class BaseResponse
    {
        /// <summary>
        /// retCode reads 0 when the element is absent, the same as an explicit zero.
        /// </summary>
        public int retCode { get; set; }
        public string message { get; set; }
    }
    
    
    /// <summary>
    /// registraTitulo names the root only when this type is serialized directly. The nested element
    /// takes its name dto from the property, and Dto's own XmlRoot applies only when Dto is itself
    /// the root.
    /// </summary>
    [XmlRoot(ElementName = "registraTitulo")]
    [IgnoreAngularGenerator]
    public class RegistraTituloRequest
    {
        public Dto dto { get; set; }
    }

    [XmlRoot(ElementName = "dto")]
    [IgnoreAngularGenerator]
    public class Dto
    {
        /// <summary>
        /// Every Dto field, dtNsu included, is a string, so the caller must format values before
        /// sending.
        /// </summary>
        public string nsu { get; set; }
        public string dtNsu { get; set; }
        public string estacao { get; set; }
        public string ticket { get; set; }
        public string tpAmbiente { get; set; }
    }
    
    #region RegistraTituloResponse
    /// <summary>
    /// Missing elements leave null strings and null convenio, pagador or titulo objects, so code
    /// reading nested fields must expect null.
    /// </summary>
    [XmlRoot(ElementName = "return")]
    [IgnoreAngularGenerator]
    public class RegistraTituloResponse
    {
        public string situacao { get; set; }
        public Convenio convenio { get; set; }
        public string descricaoErro { get; set; }
        public string nsu { get; set; }
        public string dtNsu { get; set; }
        public string estacao { get; set; }
        public Pagador pagador { get; set; }
        public Titulo titulo { get; set; }
        public string tpAmbiente { get; set; }
    }
    
    /// <summary>
    /// As with Dto, the XmlRoot names on Convenio, Titulo and Pagador count only when the type is a
    /// root. When nested, the convenio, titulo and pagador property names give the elements.
    /// </summary>
    [XmlRoot(ElementName="convenio")]
    [IgnoreAngularGenerator]
    public class Convenio {
        public string codBanco { get; set; }
        public string codConv { get; set; }
    }
    
    [XmlRoot(ElementName="titulo")]
    [IgnoreAngularGenerator]
    public class Titulo {
        /// <summary>
        /// Every Titulo field is a string, so nothing is parsed or checked during deserialization.
        /// Any numeric or date use needs explicit parsing.
        /// </summary>
        public string aceito { get; set; }
        public string cdBarra { get; set; }
        public string codPartilha1 { get; set; }
        public string codPartilha2 { get; set; }
        public string codPartilha3 { get; set; }
        public string codPartilha4 { get; set; }
        public string dtEmissao { get; set; }
        public string dtEntr { get; set; }
        public string dtLimiDesc { get; set; }
        public string dtLimiDesc2 { get; set; }
        public string dtLimiDesc3 { get; set; }
        public string dtVencto { get; set; }
        public string especie { get; set; }
        public string linDig { get; set; }
        public string nomeAvalista { get; set; }
        public string nossoNumero { get; set; }
        public string numDocAvalista { get; set; }
        public string pcIof { get; set; }
        public string pcJuro { get; set; }
        public string pcMulta { get; set; }
        public string qtDiasBaixa { get; set; }
        public string qtDiasMulta { get; set; }
        public string qtDiasProtesto { get; set; }
        public string qtdParciais { get; set; }
        public string seuNumero { get; set; }
        public string tipoPagto { get; set; }
        public string tipoValor { get; set; }
        public string tpDesc { get; set; }
        public string tpDocAvalista { get; set; }
        public string tpProtesto { get; set; }
        public string valorMaximo { get; set; }
        public string valorMinimo { get; set; }
        public string vlAbatimento { get; set; }
        public string vlDesc { get; set; }
        public string vlDesc2 { get; set; }
        public string vlDesc3 { get; set; }
        public string vlNominal { get; set; }
        public string vlPartilha1 { get; set; }
        public string vlPartilha2 { get; set; }
        public string vlPartilha3 { get; set; }
        public string vlPartilha4 { get; set; }
        public string mensagem { get; set; }

    }
    
    [XmlRoot(ElementName="pagador")]
    [IgnoreAngularGenerator]
    public class Pagador {
        public string bairro { get; set; }
        public string cep { get; set; }
        public string cidade { get; set; }
        public string ender { get; set; }
        public string nome { get; set; }
        public string numDoc { get; set; }
        public string tpDoc { get; set; }
        public string uf { get; set; }
    }
    
    #endregion
}
