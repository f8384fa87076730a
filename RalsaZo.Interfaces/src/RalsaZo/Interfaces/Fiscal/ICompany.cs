namespace RalsaZo.Interfaces.Fiscal
{
    /// <summary>
    /// Interface que representa uma empresa quando emitindo notas fiscais.
    /// </summary>
    public interface ICompany
    {
        /// <summary>
        /// Issuer data printed on and sent with the invoice.
        /// </summary>
        string LogoUrl { get; }//URL da logo
        string OfficialName { get; }//Nome/Razão Social
        string Cnpj { get; }//CNPJ
        string Ie { get; }//Inscrição estadual
        /// <summary>
        /// Municipal registration.
        /// </summary>
        string Im { get; }
        string Phone { get; }//Telefone
        IAddress Address { get; }// Endereço
    }
}
