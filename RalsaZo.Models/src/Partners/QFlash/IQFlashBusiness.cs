/*
 * Contract for partner onboarding: read an account, complete its registration, add company or
 * individual partners and a bank authorization under a company id, and attach documents to a
 * resource.
 */
namespace RalsaZo.Models.Partners.QFlash
{
    public interface IQFlashBusiness
    {
        Account AccountGet();

        void RegisterComplete(Account account);

        CompanyPartnerPJ RegisterLegalEntityPartner(string empresaId, CompanyPartnerPJ pj);

        CompanyPartnerPF RegisterIndividualPartner(string empresaId, CompanyPartnerPF pf);

        void BankAutorization(string empresaId, BankAccount bankAccount);

        void RegisterLegalDocument(string resourceId, DocumentoResourceOwner resource, string category, Document document);
    }
}
