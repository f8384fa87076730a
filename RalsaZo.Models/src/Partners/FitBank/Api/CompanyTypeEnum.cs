/*
 * Gives each company legal form a fixed number, with a Description attribute holding display text
 * on most members.
 */
using System.ComponentModel;

namespace RalsaZo.Models.Partners.FitBank.Api
{
    /// <summary>
    /// There is no 8; casting 8 gives an unnamed value.
    /// </summary>
    public enum CompanyTypeEnum
    {
        /// <summary>
        /// SA is zero, so an unset value reads as SA rather than as no company type.
        /// </summary>
        [Description("SA")]
        SA = 0,
        [Description("LTDA")]
        LTDA = 1,
        [Description("MEI")]
        MEI = 2,
        [Description("ME")]
        ME = 3,
        [Description("EIRELI")]
        EIRELI = 4,
        /// <summary>
        /// Descriptions hold accented display text and differ from the member names.
        /// </summary>
        [Description("Condomínio")]
        CONDOMINIO = 5,
        [Description("SA Fechada")]
        SA_FECHADA = 6,
        [Description("EIRELI Simples")]
        EIRELI_SIMPLES = 7,
        [Description("SLU")]
        SLU = 9,
        [Description("FIDC")]
        FIDC = 10,
        /// <summary>
        /// The Description spells out the full name where the member name is an abbreviation.
        /// </summary>
        [Description("Sociedade Conta de Participação")]
        SCP = 11,
        [Description("Cooperativa")]
        COOPERATIVA = 12,
        [Description("Associação Privada")]
        ASSOCIACAO = 13,
        [Description("Sociedade Simples Pura")]
        SS = 14,
        [Description("Cartório")]
        CARTORIO = 15,
        [Description("Órgão Público")]
        ORGAOPUBLICO = 16,
        /// <summary>
        /// EPP and OtherCompany carry no Description attribute, so reading that attribute finds
        /// none for these two.
        /// </summary>
        EPP = 17,
        OtherCompany = 18,
    }
}
