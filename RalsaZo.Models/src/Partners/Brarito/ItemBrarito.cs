/*
 * Describes one product row in which every property is a string, so numeric values such as
 * PrecoCusto, QuantidadeEstoque or PesoKg arrive as text and must be parsed by whoever reads them.
 * The class only holds values. Its sole behaviour is a ToString override that labels the row by
 * CodBarras.
 */
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Partners.Brarito
{
    [IgnoreAngularGenerator]
    public class ItemBrarito
    {
        public string CodBarras { get; set; }
        public string TipoProduto { get; set; }
        public string Descricao { get; set; }
        /// <summary>
        /// Held as text, so a value such as "12,50" or "12.50" is kept exactly as given. Parsing
        /// it, and choosing the decimal separator, is left to the reader.
        /// </summary>
        public string PrecoCusto { get; set; }
        public string PrecoVendaVarejo { get; set; }
        public string PrecoVendaAtacado { get; set; }
        public string QuantidadeMinimaAtacado { get; set; }
        public string Unidade { get; set; }
        /// <summary>
        /// Ativo and MovimentaEstoque are strings rather than bools, so the type accepts any text
        /// and does not limit them to two values.
        /// </summary>
        public string Ativo { get; set; }
        public string CategoriaProduto { get; set; }
        public string SubcategoriaProduto { get; set; }
        public string MovimentaEstoque { get; set; }
        public string EstoqueMinimo { get; set; }
        public string QuantidadeEstoque { get; set; }
        public string Marca { get; set; }
        public string Modelo { get; set; }
        public string CodigoBalanca { get; set; }
        public string CodigoInterno { get; set; }
        public string Tipo { get; set; }
        /// <summary>
        /// Ncm and Cest are strings, so codes keep any leading zeros exactly as they arrive.
        /// </summary>
        public string Ncm { get; set; }
        public string Origem { get; set; }
        public string Cest { get; set; }
        public string CategoriaPdv { get; set; }
        public string BotaoPdv { get; set; }
        public string CategoriaLojaVirtual { get; set; }
        public string SubcategoriaLojaVirtual { get; set; }
        public string NomeLojaVirtual { get; set; }
        public string PrecoDe { get; set; }
        public string PrecoPor { get; set; }
        /// <summary>
        /// AlturaCm, LarguraCm, ProfundidadeCm and PesoKg are text as well. The units in their
        /// names are not enforced by the type.
        /// </summary>
        public string AlturaCm { get; set; }
        public string LarguraCm { get; set; }
        public string ProfundidadeCm { get; set; }
        public string PesoKg { get; set; }
        public string DescricaoDoProduto { get; set; }
        public string Garantia { get; set; }
        public string ItensInclusos { get; set; }
        public string Especificacoes { get; set; }
        public string PrecoPMC { get; set; }
        /// <summary>
        /// The properties from here to the end carry the same prefix. Like all the others they are
        /// strings, with no format or range check.
        /// </summary>
        public string EnrCodIntegracao { get; set; }
        public string EnrEscalaRelevante { get; set; }
        public string EndCnpjFabricante { get; set; }
        public string EnrCodBeneficio { get; set; }
        public string EnrCstIcms { get; set; }
        public string EnrAliqIcms { get; set; }
        public string EnrRedBcIcms { get; set; }
        public string EnrAliqDesonIcms { get; set; }
        public string EnrMotivoDesonIcms { get; set; }
        public string EnrAliqFcp { get; set; }
        public string EnrAliqIcmsEfetivo { get; set; }
        public string EnrPercRedBcIcmsEfetivo { get; set; }
        public string EnrMotivoIsencaoAnvisa { get; set; }
        public string EnrCstPis { get; set; }
        public string EnrCstCofins { get; set; }
        public string EnrAliqPis { get; set; }
        public string EnrAliqCofins { get; set; }
        public string EnrExigeReceita { get; set; }
        public string EnrCstPisDevolucao { get; set; }
        public string EnrCstCofinsDevolucao { get; set; }
        public string EnrExcecaoTipi { get; set; }
        public string EnrCodigoAnvisa { get; set; }

        /// <summary>
        /// Returns "ItemBrarito -- Barcode: " followed by CodBarras. When CodBarras is null, string
        /// concatenation treats it as empty, so only the label is returned.
        /// </summary>
        public override string ToString()
        {
            return "ItemBrarito -- Barcode: " + CodBarras;
        }
    }
}
