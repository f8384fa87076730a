/*
 * Builds the payload for a new installation request: a store acronym plus one VivoTerraUser and
 * one VivoTerraCompany. Each class declares only a constructor that takes every value, so callers
 * must build instances in one step. The two computed properties derive the user's credential and
 * the company's external code from fields that are already set.
 */
namespace RalsaZo.Models.Partners.VivoTerra
{
    using RalsaZo.Common.Models;
    using RalsaZo.Models.Common;
    using System;


    // <Summary>
    /// This class is added to dispach appropriate request to Vivo Terra
    /// </Summary>
    [IgnoreAngularGenerator]
    public class VivoNewInstallationRequest
    {
        public string StoreAcronym { get; set; }
        public VivoTerraUser User { get; set; }
        public VivoTerraCompany Company { get; set; }
        /// <summary>
        /// No argument is checked, so a null user or company passes through unchanged.
        /// </summary>
        public VivoNewInstallationRequest(string storeAcronym, VivoTerraUser user, VivoTerraCompany company)
        {
            this.StoreAcronym = storeAcronym;
            this.User = user;
            this.Company = company;
        }

    }

    [IgnoreAngularGenerator]
    public class VivoTerraUser
    {
        public int userId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string CPF { get; set; }
        /// <summary>
        /// Nullable, so a user with no known birth date is still accepted.
        /// </summary>
        public Nullable<DateTime> BirthDate { get; set; }
        public InstallSources Source { get; set; }
        public VivoTerraUser(int userId, string firstName, string lastName, string email, string phone, string cpf, DateTime? birthDate, InstallSources source)
        {
            this.userId = userId;
            this.FirstName = firstName;
            this.LastName = lastName;
            this.Email = email;
            this.Phone = phone;
            this.CPF = cpf;
            this.BirthDate = birthDate;
            this.Source = source;
        }

        /// <summary>
        /// Read from Email on each access, so changing Email later also changes the credential; a
        /// null Email gives a null credential.
        /// </summary>
        public string UserCredential => this.Email;
    }
    [IgnoreAngularGenerator]
    public class VivoTerraCompany
    {
        public int CompanyId { get; set; }
        public string CompanyName { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string CNPJ { get; set; }

        public InstallSources Source { get; set; }
        public VivoTerraCompany(int companyId, string companyName, string email, string phone, string cnpj, InstallSources source)
        {
            this.CompanyId = companyId;
            this.CompanyName = companyName;
            this.Email = email;
            this.Phone = phone;
            this.CNPJ = cnpj;
            this.Source = source;
        }
        /// <summary>
        /// CompanyId rendered with int.ToString() and recomputed on every read, so 1234 becomes
        /// "1234" and 0 becomes "0".
        /// </summary>
        public string InstallationExternalCode => this.CompanyId.ToString();
    }
}
