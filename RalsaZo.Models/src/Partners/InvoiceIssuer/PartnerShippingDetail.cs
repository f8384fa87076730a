namespace RalsaZo.Models.Partners.InvoiceIssuer
{
    /// <summary>
    /// Freight and volume data for the invoice.
    /// </summary>
    public class PartnerShippingDetail
    {
        /// <summary>
        /// Integer here, while PartnerPerson and PartnerTaxMatrix keep the same field as a string.
        /// </summary>
        public int PartnerLegacyCode { get; set; }
        /// <summary>
        /// Código do tipo de frete. 1 Vazio, 2 CIF, 3 FOB, 4 Por conta do terceiro.
        /// </summary>
        public int ShippingTypeCode { get; set; }
        /// <summary>
        /// Caso o Transporte Seja Interestadual e Exija Uma Placa, Preencher Esse Campo.
        /// </summary>
        public string VehiclePlate { get; set; }
        /// <summary>
        /// Caso o Transporte Seja Interestadual e Exija Uma Placa, Preencher Esse Campo. Utilizar IBGE Para Abreviação.
        /// </summary>
        public string VehicleState { get; set; }
        /// <summary>
        /// Codigo ANTT (Opcional)
        /// </summary>
        public string AnttCode { get; set; }
        /// <summary>
        /// Preencha, se desejar, descrição que retrate o material da embalagem do produto. 
        /// EX: Papelão, plástico.
        /// </summary>
        public string VolumeType { get; set; }
        /// <summary>
        /// Preencha, se desejar, o número das embalagens.
        /// </summary>
        public double? VolumeNumber { get; set; }
        /// <summary>
        /// Preencha se desejar a quantidade de volumes do total de itens transportados. Total de embalagens(NUMERO) X VALOR DO VOLUME(AMOUNT)
        /// </summary>
        public double? VolumeAmount { get; set; }
        /// <summary>
        /// Peso Liquido da Mercadoria. Qts Já Pesa o Caminhão com Os Produtos.
        /// </summary>
        public double? NetWeight { get; set; }
        /// <summary>
        /// Peso Bruto da Mercadoria. Qts Pesa só a Mercadoria.
        /// </summary>
        public double? GrossWeight { get; set; }
    }
}
