/*
 * Request shapes for XML serialization. XmlRoot sets each request's root element name and
 * XmlElement maps each property to a child element of that name. XmlSerializer omits a null string
 * property and always writes the int and long properties, which default to 0. Each request carries
 * Usuario and Senha as plain child elements beside its own fields.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using Newtonsoft.Json;


namespace RalsaZo.Models.Carrier.Correios
{
    /// <summary>
    /// Four string children under buscaCliente; any left null are left out of the output.
    /// </summary>
    [XmlRoot("buscaCliente")]
    [Common.IgnoreAngularGenerator]
    public class BuscaCliente
    {
        [XmlElement(ElementName = "idContrato")]
        public string IdContrato { get; set; }

        [XmlElement(ElementName = "idCartaoPostagem")]
        public string IdCartaoPostagem { get; set; }

        [XmlElement(ElementName = "usuario")]
        public string Usuario { get; set; }

        [XmlElement(ElementName = "senha")]
        public string Senha { get; set; }
    }

    [XmlRoot("solicitaEtiquetas")]
    [Common.IgnoreAngularGenerator]
    public class SolicitaEtiquetas
    {
        /// <summary>
        /// <para>C - cliente</para>
        /// <para>F - fone</para>
        /// </summary>
        [XmlElement(ElementName = "tipoDestinatario")]
        public string TipoDestinatario { get; set; }

        [XmlElement(ElementName = "identificador")]
        public string Identificador { get; set; }

        /// <summary>
        /// A value type is always serialized, so an unset IdServico is sent as 0, not omitted.
        /// </summary>
        [XmlElement(ElementName = "idServico")]
        public long IdServico { get; set; }

        /// <summary>
        /// An unset QtdEtiquetas is written as 0, not omitted.
        /// </summary>
        [XmlElement(ElementName = "qtdEtiquetas")]
        public int QtdEtiquetas { get; set; }

        [XmlElement(ElementName = "usuario")]
        public string Usuario { get; set; }

        [XmlElement(ElementName = "senha")]
        public string Senha { get; set; }
    }


    [XmlRoot("geraDigitoVerificadorEtiquetas")]
    [Common.IgnoreAngularGenerator]
    public class GeraDigitoVerificadorEtiquetas
    {
        /// <summary>
        /// XmlElement on a list writes one sibling etiquetas element per entry with no wrapper
        /// element. Two entries give two etiquetas elements; an empty or null list gives none.
        /// </summary>
        [XmlElement(ElementName = "etiquetas")]

        public List<string> Etiquetas { get; set; }

        [XmlElement(ElementName = "usuario")]
        public string Usuario { get; set; }

        [XmlElement(ElementName = "senha")]
        public string Senha { get; set; }
    }

    [XmlRoot(ElementName = "buscaEventos")]
    [Common.IgnoreAngularGenerator]
    public class BuscaEventos
    {
        [XmlElement(ElementName = "usuario")]
        public string Usuario { get; set; }

        [XmlElement(ElementName = "senha")]
        public string Senha { get; set; }

        [XmlElement(ElementName = "tipo")]
        public string Tipo { get; set; }

        [XmlElement(ElementName = "resultado")]
        public string Resultado { get; set; }

        /// <summary>
        /// Lingua is an int, so it is always written, as 0 if never set.
        /// </summary>
        [XmlElement(ElementName = "lingua")]
        public int Lingua { get; set; }

        [XmlElement(ElementName = "objetos")]
        public string Objetos { get; set; }
    }

    [XmlRoot(ElementName = "fechaPlpVariosServicos")]
    [Common.IgnoreAngularGenerator]
    public class FechaPlpVariosServicos
    {
        /// <summary>
        /// The value is a string, so XmlSerializer escapes it as text ("&lt;" becomes "&amp;lt;")
        /// instead of nesting it as markup.
        /// </summary>
        [XmlElement(ElementName = "xml")]
        public string Xml { get; set; }

        [XmlElement(ElementName = "idPlpCliente")]
        public string IdPlpCliente { get; set; }

        [XmlElement(ElementName = "cartaoPostagem")]
        public string CartaoPostagem { get; set; }

        /// <summary>
        /// ListaEtiquetas is a single string element, unlike the repeated list in
        /// GeraDigitoVerificadorEtiquetas, so several labels go in as one text value.
        /// </summary>
        [XmlElement(ElementName = "listaEtiquetas")]
        public string ListaEtiquetas { get; set; }

        [XmlElement(ElementName = "usuario")]
        public string Usuario { get; set; }

        [XmlElement(ElementName = "senha")]
        public string Senha { get; set; }
    }
}
