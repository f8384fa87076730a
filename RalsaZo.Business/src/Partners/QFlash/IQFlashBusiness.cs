/*
 * Declares the QFlash onboarding operations: reading the account, completing registration with a
 * password, registering legal-entity and individual partners, and adding or removing legal
 * documents.
 */
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners.QFlash;

namespace RalsaZo.Business.Partners.QFlash
{
    public interface IQFlashBusiness
    {
        Account AccountGet();

        ServiceResult<Account> RegisterComplete(Account account, string password);

		ServiceResult<CompanyPartnerPJ> RegisterLegalEntityPartner(string empresaId, CompanyPartnerPJ pj);
		ServiceResult<CompanyPartnerPF> RegisterIndividualPartner(string empresaId, CompanyPartnerPF pf);
		ServiceResult<Account> RegisterLegalDocument(string resourceId, DocumentoResourceOwner resource, string category, Document document);
		/// <summary>
		/// Unlike the other writes, removal returns the Account directly rather than a
		/// ServiceResult.
		/// </summary>
		Account RemoveLegalDocument(string documentId);
	}
}
