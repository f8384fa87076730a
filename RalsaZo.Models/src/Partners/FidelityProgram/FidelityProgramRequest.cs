/*
 * Request and response shapes for the fidelity program. Partner company records come as a paged
 * CompanyData of CompanyItems, each with an address and a contact, and Company holds the store
 * credentials and flags. The per-store FidelityAccount carries DadosLogin, and ClientRequest
 * embeds it for customer lookups, with the answer coming back as Client. The remaining types cover
 * sale summaries and token requests and results.
 */
using System.Collections.Generic;
using RalsaZo.Models.Partners.FidelityProgram.Partners.Marka;

namespace RalsaZo.Models.Partners.FidelityProgram
{
    public class CompanyContact
    {
        public string Name { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// AreaCode and Phone are int, so any leading zero is dropped and each value must fit in
        /// Int32.
        /// </summary>
        public int AreaCode { get; set; }
        public int Phone { get; set; }
    }
    public class CompanyAddress
    {
        public string ZipCode { get; set; }
        public string Street { get; set; }
        public string Number { get; set; }
        public string Complement { get; set; }
        public string Neighborhood { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string StreetNumber { get; set; }
        public string AddressComplement { get; set; }
    }
    public class CompanyItems
    {
        public int PartnerId { get; set; }
        public string Acronym { get; set; }
        public string ContractId { get; set; }
        public string LegalDocument { get; set; }
        public string Name { get; set; }
        public string TradeName { get; set; }
        public CompanyAddress Address { get; set; }
        public CompanyContact Contact { get; set; }
        /// <summary>
        /// Nullable, so null means the value was absent, which is different from false.
        /// </summary>
        public bool? Enabled { get; set; }
    }
    public class CompanyData
    {
        /// <summary>
        /// Holds one page of CompanyItems along with the Page, PageSize and Total counters.
        /// </summary>
        public int PageSize { get; set; }
        public int Page { get; set; }
        public int Total { get; set; }
        public List<CompanyItems> Items { get; set; }
    }
    public class Company
    {
        public string ContractId { get; set; }
        public string StoreKey { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public int IdStore { get; set; }
        public int IdClient { get; set; }
        public bool Success { get; set; }
        /// <summary>
        /// Nullable like CompanyItems.Enabled, so null and false mean different things.
        /// </summary>
        public bool? Enabled { get; set; }
        public bool SendAcceptForm { get; set; }
        public bool ShowPartnerActive { get; set; }
        public PartnersEnum PartnersEnum { get; set; }
    }
    /// <summary>
    /// Has the same StoreKey, Login, Password, IdStore, IdClient and Success properties as Company,
    /// without Company's contract, enablement and partner settings.
    /// </summary>
    public class CompanySuccess
    {
        public string StoreKey { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public int IdStore { get; set; }
        public int IdClient { get; set; }
        public bool Success { get; set; }
    }

    public class FidelityAccount
    {
        public string fase { get; set; }
        /// <summary>
        /// BalanceQueryRequest sends this same DadosLogin type directly, without a FidelityAccount
        /// around it.
        /// </summary>
        public DadosLogin dadosLogin { get; set; }
        public int RescueMinimum { get; set; }
        /// <summary>
        /// This Enabled is a string, unlike the bool? Enabled on Company and CompanyItems, so a
        /// value copied between them has to be converted.
        /// </summary>
        public string Enabled { get; set; }
    }
    public class DadosLogin
    {
        public string login { get; set; }
        public string senha { get; set; }
        public int idloja { get; set; }
        public int idcliente { get; set; }
        public string codvendedor { get; set; }
        public string nomevendedor { get; set; }
        public string idmaquina { get; set; }
    }
    public class ClientRequest
    {
        public string CPF { get; set; }
        public string Phone { get; set; }
        public FidelityAccount FidelityAccount { get; set; }
    }
    public class Client
    {
        public bool Accept { get; set; }
        public string Name { get; set; }
        public string CPF { get; set; }
        public string Gender { get; set; }
        public string Phone { get; set; }
        /// <summary>
        /// BalanceAvailable is text rather than a number, so any arithmetic on it first needs a
        /// parse that matches its format.
        /// </summary>
        public string BalanceAvailable { get; set; }
        public string Message { get; set; }
        public bool Success { get; set; }
    }
    
    public class SaleItems
    {
        public string SaleDate { get; set; }
        public int TotalPoints { get; set; }
        /// <summary>
        /// SaleValue and TotalSoldValue are double, so sums of them carry binary rounding, unlike
        /// the decimal points in ReceivedPointsItem.
        /// </summary>
        public double SaleValue { get; set; }

    }
    public class SaleFidelity
    {
        public List<SaleItems> Items { get; set; }
        public string PartnerName { get; set; }
        public string PartnerLegalDocument { get; set; }
        public string PartnerContractId { get; set; }
        public string TransactionHoldId { get; set; }
        public string SaleId { get; set; }
        public string Code { get; set; }
        public string Message { get; set; }
        public int TotalSales { get; set; }
        public double TotalSoldValue { get; set; }
        public bool Success { get; set; }
    }
    public class AuthorizationCredentials
    {
        public string User { get; set; }
        public string Password { get; set; }
        public string Code { get; set; }
    }
    /// <summary>
    /// Carries the customer's identity, token and key ids, payment reference and amount, the
    /// partner Credentials, and the store and terminal ids in one flat object. Properties that a
    /// call leaves unset keep their default of null, zero or false.
    /// </summary>
    public class TokenFidelityRequest
    {
        public string TypeGenerate {get; set; }
        public string Name { get; set; }
        public string CPF { get; set; }
        public string Celphone { get; set; }
        public string Email { get; set; }
        public string TaxId { get; set; }
        public string TokenID { get; set; }
        public string KeyID { get; set; }
        public string OperationID { get; set; }
        public string PaymentReference { get; set; }
        public string Metadata { get; set; }
        public string Type { get; set; }
        public double Amount { get; set; }
        public AuthorizationCredentials Credentials { get; set; }
        public string StoreKey { get; set; }
        public string TerminalId { get; set; }
        public bool Completed { get; set; }
        public string PartnerSaleID { get; set; }
    }
    public class TokenFidelity
    {
        public string Token { get; set; }
        public int Code { get; set; }
        /// <summary>
        /// StatusCode is the System.Net.HttpStatusCode enum and is separate from the int Code.
        /// Newtonsoft.Json and System.Text.Json both write enums as numbers by default.
        /// </summary>
        public System.Net.HttpStatusCode StatusCode { get; set; }
        public string PaymentExternalCode { get; set; }
        public string Nsu { get; set; }
        public string Status { get; set; }
        public string Date { get; set; }
        public string Type { get; set; }
        public string Message { get; set; }
        public string PartnerSaleID { get; set; }
    }
}
