/*
 * Defines the request and response shapes for account operations with the FitBank partner:
 * creating accounts, limited-account requests, person-info changes, closing, listing, fetching,
 * entry statements, addresses and signers. Every request type derives from BaseApiRequest and
 * every response type derives from BaseApiResponse. As a result, each call's result carries a
 * Success flag, a Message and a Validation list alongside its own fields. The classes hold only
 * auto-properties with no logic, so they share no state and need no call order. Each value is
 * whatever is assigned to it.
 */
using System;
using System.Collections.Generic;
using RalsaZo.Erp.Interfaces;

namespace RalsaZo.Models.Partners.FitBank.Api
{
    /// <summary>
    /// Common base for every response type in these files. Success and Message report the outcome,
    /// and Validation holds a list of Validation entries. All three stay at their defaults (false,
    /// null, null) until assigned, so code that reads Validation must allow for null.
    /// </summary>
    public class BaseApiResponse
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public List<Validation> Validation { get; set; }
    }

    /// <summary>
    /// Dates are mixed here: ConstitutionDate is a string while SignatureDate is a DateTime, so an
    /// unset SignatureDate is DateTime.MinValue rather than null. MonthlyIncome is also carried as
    /// a string, not a number.
    /// </summary>
    public class AccountCreateRequest : BaseApiRequest
    {
        public string PersonName { get; set; }
        public string PhoneNumber { get; set; }
        public string TaxNumber { get; set; }
        public string Mail { get; set; }
        public string Nickname { get; set; }
        public string CompanyActivity { get; set; }
        public string ConstitutionDate { get; set; }
        public string MonthlyIncome { get; set; }
        public string Bank { get; set; }
        public string BankBranch { get; set; }
        public string BankAccount { get; set; }
        public string BankAccountDigit { get; set; }
        public List<Address> Addresses { get; set; }
        public List<Document> Documents { get; set; }
        public List<Person> Persons { get; set; }
        public List<Requestcard> RequestCard { get; set; }
        public bool WasSigned { get; set; }
        public DateTime SignatureDate { get; set; }
    }

    public class AccountCreateResponse : BaseApiResponse
    {
        public string AccountKey { get; set; }
        public string Code { get; set; }
    }

    /// <summary>
    /// Unlike AccountCreateRequest, the phone field is named Phone, and there are no address,
    /// document or card lists. ValidationType is a plain int with 0 as its unset value, while
    /// CompanyType uses CompanyTypeEnum.
    /// </summary>
    public class AccountLimitedRequest : BaseApiRequest
    {
        public string PersonName { get; set; }
        public string Phone { get; set; }
        public string TaxNumber { get; set; }
        public string Mail { get; set; }
        public string ConstitutionDate { get; set; }
        public int ValidationType { get; set; }
        public string Bank { get; set; }
        public string BankBranch { get; set; }
        public string BankAccount { get; set; }
        public string BankAccountDigit { get; set; }
        public bool WasSigned { get; set; }
        public DateTime SignatureDate { get; set; }
        public CompanyTypeEnum CompanyType { get; set; }
        public List<PersonLimitedAccount> Persons { get; set; }
    }

    public class AccountLimitedResponse : BaseApiResponse
    {
        public string RequestIdentifier { get; set; }
    }

    public class ChangePersonInfoRequest : BaseApiRequest
    {
        public string TaxNumber { get; set; }
        public string HolderTaxNumber { get; set; }
        public List<PersonInfo> PersonInfos { get; set; }
        public bool WasSigned { get; set; }
        public DateTime SignatureDate { get; set; }
    }

    public class ChangePersonInfoResponse : BaseApiResponse
    {
        public string RequestIdentifier { get; set; }
    }

    public class AccountCloseRequest : BaseApiRequest
    {
        public string TaxNumber { get; set; }
        public string Justification { get; set; }
        /// <summary>
        /// One request can name accounts in two ways: by key strings in AccountKeys or by
        /// AccountBankInfo entries in Accounts. Either list is null unless assigned.
        /// </summary>
        public List<string> AccountKeys { get; set; }
        public List<AccountBankInfo> Accounts { get; set; }
    }

    public class AccountCloseResponse : BaseApiResponse
    {

    }

    public class AccountListRequest : BaseApiRequest
    {
        /// <summary>
        /// PageSize and PageIndex are ints that default to 0 when not set.
        /// </summary>
        public int PageSize { get; set; }
        public int PageIndex { get; set; }
    }

    public class AccountListResponse : BaseApiResponse
    {
        public List<AccountSummary> AccountListData { get; set; }
        /// <summary>
        /// TotalAccountsValue is a decimal returned alongside the page in AccountListData; this
        /// class does not compute it from that list.
        /// </summary>
        public decimal TotalAccountsValue { get; set; }
    }

    public class AccountGetRequest : BaseApiRequest
    {
        public string TaxNumber { get; set; }
        public string AccountKey { get; set; }
    }

    public class AccountGetResponse : BaseApiResponse
    {
        public Account AccountData { get; set; }
    }

    public class AccountEntryListRequest : BaseApiRequest
    {
        public string TaxNumber { get; set; }
        public string AccountKey { get; set; }
        /// <summary>
        /// StartDate and EndDate are strings, so their format is whatever the caller writes.
        /// OnlyBalance defaults to false.
        /// </summary>
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public bool OnlyBalance { get; set; }
    }

    public class AccountEntryListResponse : BaseApiResponse
    {
        /// <summary>
        /// Entry comes back as a single string rather than a list, next to a decimal Balance.
        /// AccountEntryPagedResponse has the same two fields.
        /// </summary>
        public string Entry { get; set; }
        public decimal Balance { get; set; }
    }

    public class AccountEntryPagedRequest : BaseApiRequest
    {
        public string TaxNumber { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public bool OnlyBalance { get; set; }
        public int PageSize { get; set; }
        public int PageIndex { get; set; }
    }

    public class AccountEntryPagedResponse : BaseApiResponse
    {
        public string Entry { get; set; }
        public decimal Balance { get; set; }
    }

    public class AccountAddressGetRequest : BaseApiRequest
    {
        public string TaxNumber { get; set; }
    }

    public class AccountAddressGetResponse : BaseApiResponse
    {
        public List<Address> Addresses { get; set; }
    }

    public class AccountAddressRegisterRequest : BaseApiRequest
    {
        public string TaxNumber { get; set; }
        /// <summary>
        /// Despite the plural name, Addresses holds one Address here, while
        /// AccountAddressGetResponse returns a List&lt;Address&gt;.
        /// </summary>
        public Address Addresses { get; set; }
    }

    public class AccountAddressRegisterResponse : BaseApiResponse
    {

    }

    public class AccountSignerListRequest : BaseApiRequest
    {
        public string TaxNumber { get; set; }
    }

    public class AccountSignerListResponse : BaseApiResponse
    {
        /// <summary>
        /// Owner is a single Signer kept apart from the Signers list.
        /// </summary>
        public Signer Owner { get; set; }
        public List<Signer> Signers { get; set; }
    }
}
