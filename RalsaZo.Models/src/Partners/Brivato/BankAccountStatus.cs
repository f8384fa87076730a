/*
 * Bank account states numbered 0 to 12; members 0 to 8 carry Portuguese Description text, and code
 * reading that attribute finds none on Approved, Inactive, Incorrect or Registered.
 */
using System.ComponentModel;

namespace RalsaZo.Models.Partners.Brivato
{
    public enum BankAccountStatus
    {
        [Description("Nova Conta")]
        NewAccount = 0,

        [Description("Pendente")]
        UnderReview = 1,

        /// <summary>
        /// This text has no space, unlike the other Descriptions, so exact matching must use it as
        /// written.
        /// </summary>
        [Description("AguardandoValidacao")]
        WaitingValidation = 2,

        [Description("Ativo")]
        Active = 3,

        [Description("Desativado")]
        Disabled = 4,

        [Description("Rejeitado")]
        Rejected = 5,

        [Description("Tentativa Inválida")]
        InvalidAttempt = 6,

        [Description("Parceiro Vinculado")]
        LinkedPartner = 7,

        [Description("Conta Criada")]
        BankAccountCreated = 8,
        Approved = 9,
        Inactive = 10,
        Incorrect = 11,
        Registered = 12,
    }
}
