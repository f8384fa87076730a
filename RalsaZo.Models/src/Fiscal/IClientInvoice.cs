/*
 * Exposes read-only client identity, tax registration, contact and tax-status data for invoices.
 */
using System.Dynamic;

namespace RalsaZo.Models.Fiscal
{
    public interface IClientInvoice
    {
        int? ClientID { get; }

        string Name { get; }

        string CPF { get; }

        string CNPJ { get; }

        string EmailNfe { get; }

        string IE { get; }

        string IM { get; }

        string Phone { get; }

        /// <summary>
        /// Nullable, unlike the two bool flags below, so having no value differs from zero.
        /// </summary>
        int? IssDiscount { get; }

        bool IsIssRetained { get; }

        bool IsConsumer { get; }

        int? IcmsContributorTypeID { get; }
    }
}
