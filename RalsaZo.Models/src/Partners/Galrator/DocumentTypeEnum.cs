using RalsaZo.Models.Common;

namespace RalsaZo.Models.Partners.Galrator
{
    /// <summary>
    /// Values are explicit and not consecutive, running from 2 up to 99, so a new member needs its
    /// own fixed number and existing numbers must not shift.
    /// </summary>
    public enum DocumentTypeEnum
    {
        /// <summary>
        /// Duplicata de Mercantil
        /// </summary>
        DM = 2,

        /// <summary>
        /// Duplicata de Serviço
        /// </summary>
        DS = 4,

        /// <summary>
        /// Nota Promissória
        /// </summary>
        NP = 12,

        /// <summary>
        /// Nota Promissória Rural
        /// </summary>
        NR = 13,

        /// <summary>
        /// Recibo
        /// </summary>
        RC = 17,

        /// <summary>
        /// Apólice de Seguro
        /// </summary>
        AP = 20,

        /// <summary>
        /// Boleto da Caixa Econômica
        /// </summary>
        BCC = 31,

        /// <summary>
        /// Boleto Proposta
        /// </summary>
        BDP = 32,

        /// <summary>
        /// Cheque
        /// </summary>
        CH = 97,

        /// <summary>
        /// Nota de Débito
        /// </summary>
        ND = 98,

        /// <summary>
        /// Outros
        /// </summary>
        OUT = 99
    }
}
