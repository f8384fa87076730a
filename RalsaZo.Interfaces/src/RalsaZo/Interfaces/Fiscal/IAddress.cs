namespace RalsaZo.Interfaces.Fiscal
{
    /// <summary>
    /// Interface que representa o endereço de uma pessoa
    /// </summary>
    public interface IAddress
    {
        string Address { get; set; }//Endereço

        string Number { get; set; }//Número

        string Complement { get; set; }//Complemento

        string District { get; set; }//Distrito

        string City { get; set; }//Cidade

        string State { get; set; }//Estado

        string Zipcode { get; set; }//Código postal

        /// <summary>
        /// IBGE municipality code.
        /// </summary>
        int CityIbgeCode { get; set; }//Código da cidade no IBGE

        /// <summary>
        /// BACEN country code.
        /// </summary>
        int CountryBacenCode { get; set; }//Código do país no BACEN
    }
}
