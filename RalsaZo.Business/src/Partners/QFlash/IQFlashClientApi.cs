/*
 * Declares the lower-level QFlash client: configuration and authentication, company and partner
 * registration and updates, bank and document registration, and lookup lists for banks and
 * locations.
 */
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners.QFlash;
using System.Collections.Generic;

namespace RalsaZo.Business.Partners.QFlash
{
    public interface IQFlashClientApi
    {
        /// <summary>
        /// SetConfig is the only member that takes a Config, and Auth takes no arguments and
        /// returns nothing.
        /// </summary>
        void SetConfig(Config config);

        void Auth();
        ServiceResult<string> RegisterNewCompany(Account account);
        ServiceResult UpdateCompanyRegister(Account account, string countryId, string stateId, string cityId, string zipCode, string streetName, string streetNumber, string addressComplement, string quarter);
        ServiceResult<CompanyPartnerPJ> RegisterLegalEntityPartner(string empresaId, CompanyPartnerPJ pj);
        /// <summary>
        /// Each Update partner call mirrors its Register call, with an extra partnerId naming the
        /// record to change.
        /// </summary>
        ServiceResult<CompanyPartnerPJ> UpdateLegalEntityPartner(string empresaId, CompanyPartnerPJ pj, string partnerId);
        ServiceResult<CompanyPartnerPF> RegisterIndividualPartner(string empresaId, CompanyPartnerPF pf, string birthStateId, string countryId, string stateId, string cityId);
        ServiceResult<CompanyPartnerPF> UpdateIndividualPartner(string empresaId, CompanyPartnerPF pf, string birthStateId, string countryId, string stateId, string cityId, string partnerId);
        ServiceResult<string> RegisterAuthorizedBank(string empresaId, BankAccount bankAccount, string banco_id);
        ServiceResult<DocumentoResponse> RegisterLegalDocument(string resourceId, DocumentoResourceOwner resource, string category, Document document);
        ServiceResult RemoveLegalDocument(string documentId);

		List<BankInfo> GetBankList();
        List<CountryResponse> GetCountryList();
        /// <summary>
        /// GetStateList takes a QFlash country id and GetCityList takes a state id.
        /// </summary>
        List<StateResponse> GetStateList(string qflashCountryId);
        List<CityResponse> GetCityList(string estado_id);
    }
}
