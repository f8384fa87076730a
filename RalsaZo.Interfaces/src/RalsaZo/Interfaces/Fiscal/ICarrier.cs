namespace RalsaZo.Interfaces.Fiscal
{
    /// <summary>
    /// Interface que representa o transportador de uma venda.
    /// </summary>
    public interface ICarrier
    {
        string VehiclePlate { get; }//Placa do veiculo
        string AnttCode { get; }//Código para registro na ANTT
        string VolumeType { get; }//Tipo do volume
        string VolumeNumber { get; }//Número do volume
        string VolumeMark { get; }//Marca do volume
        /// <summary>
        /// Null when no volume data is sent. The weights below follow the same rule.
        /// </summary>
        int? VolumeAmount { get; }//Quantidade de volumes
        double? NetWeight { get; }//Peso líquido
        double? GrossWeight { get; }//Peso bruto
        /// <summary>
        /// The shipping type exists both as an ID and as a code string.
        /// </summary>
        int ShippingTypeID { get; }//Tipo de frete
        string ShippingTypeCode { get; }//Tipo de frete
        string CnpjCpf { get; }//CNPJ do transporte
        string Name { get; }//Nome do transporte
        string Ie { get; }//Inscrição estadual do transporte
        string Address { get; }//Endereço do transporte
        string City { get; }//Cidade do transporte
        string State { get; }//Estado do transporte
        string VehicleState { get; }//Estado de onde está o veículo
    }
}
