/*
 * Maps the plp XML element: its id, global value, posting unit code and name, and the posting card
 * number, all held as strings.
 */
namespace RalsaZo.Models.Carrier.Correios
{
    using System.Xml.Serialization;
	[XmlRoot(ElementName = "plp")]
    [RalsaZo.Models.Common.IgnoreAngularGenerator]
    public class Plp
	{

		/// <summary>
		/// id_plp is a string, so leading zeros are kept as given.
		/// </summary>
		[XmlElement(ElementName = "id_plp")]
		public string Id_plp { get; set; }

		[XmlElement(ElementName = "valor_global")]
		public string Valor_global { get; set; }

		[XmlElement(ElementName = "mcu_unidade_postagem")]
		public string Mcu_unidade_postagem { get; set; }

		[XmlElement(ElementName = "nome_unidade_postagem")]
		public string Nome_unidade_postagem { get; set; }

		[XmlElement(ElementName = "cartao_postagem")]
		public string Cartao_postagem { get; set; }
	}
}
