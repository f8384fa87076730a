using RalsaZo.Enums.Fiscal;

namespace RalsaZo.Interfaces.Fiscal
{
    public interface IPerson
    {
        string OfficialName { get; }//Nome ou Razão Social da pessoa
        /// <summary>
        /// 1 means individual (Cpf), 0 means legal entity (Cnpj).
        /// </summary>
        PersonType PersonType { get; }//Código enumerador de se a pessoa é física (1) ou jurídica (0)
        string Cpf { get; }//CPF da pessoa
        string Cnpj { get; }//CNPJ da pessoa
        string Ie { get; }//Inscrição estadual da pessoa
        string Im { get; }//Inscrição municipal da pessoa
        string Phone { get; }//Telefone da pessoa
        string Email { get; }//E-Mail da pessoa
        /// <summary>
        /// Null when the person has no Suframa registration.
        /// </summary>
        long? Suframa { get; }//Suframa da pessoa
        /// <summary>
        /// When true, ISS is withheld.
        /// </summary>
        bool WithHoldingISS { get; }//Retenção de ISS
    }
}
