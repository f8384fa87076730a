/*
 * Holds a marketplace client's company, contact and address data and normalizes it in place. The
 * two constructors differ: the parameterless one always starts with an empty address list, while
 * the full constructor stores whatever list it is given, including null. Sanitaze is the only step
 * that applies the length limits. It turns blank text into null, strips separators from the
 * document numbers, truncates, then calls Sanitaze on each address. GetBillingAddress reads the
 * same list without changing it.
 */
namespace RalsaZo.Models.RalsaZoMarketplace
{
    using System;
    using System.Linq;
    using System.Collections.Generic;

    public class Client
    {

        /// <summary>
        /// Maximum lengths in UTF-16 chars, applied by Sanitaze. CNPJ 14 and CPF 11 are the digit
        /// counts left once the separators are stripped.
        /// </summary>
        public const int MAX_LENGTH_COMPANY_NAME = 250;
        public const int MAX_LENGTH_CNPJ = 14;
        public const int MAX_LENGTH_IE = 50;
        public const int MAX_LENGTH_DOMAIN = 200;
        public const int MAX_LENGTH_EMAIL = 200;
        public const int MAX_LENGTH_PHONE = 100;
        public const int MAX_LENGTH_CONTACT_FIRST_NAME = 100;
        public const int MAX_LENGTH_CONTACT_LAST_NAME = 200;
        public const int MAX_LENGTH_CONTACT_CPF = 11;
        public const int MAX_LENGTH_MESSAGE = 100;

        public int ClientID { get; set; }
        public string Name { get; set; }
        public string ContactFirstName { get; set; }
        public string ContactLastName { get; set; }
        public string ContactCpf { get; set; }
        public string Cnpj { get; set; }
        public string Ie { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public bool Active { get; set; }
        public string Message { get; set; }
        public int SiteID { get; set; }
        public int ProfileID { get; set; }
        public List<ClientAddress> ClientAddresses { get; set; }

        /// <summary>
        /// Returns the first address with AddressTypeID 2. Returns null when the list is null or
        /// has no such address.
        /// </summary>
        public ClientAddress GetBillingAddress()
        {
            if (this.ClientAddresses == null)
            {
                return null;
            }
            // Where/FirstOrDefault keeps list order, so with two billing addresses the earlier one
            // is returned. A null entry in the list throws when its AddressTypeID is read.
            return this.ClientAddresses.Where(a => a.AddressTypeID == (int)AddressTypeEnum.Billing).FirstOrDefault();
        }

        /// <summary>
        /// Obsolete gives a build warning at direct calls in code, while serializers that create
        /// objects through this constructor keep working.
        /// </summary>
        [System.Obsolete("Não utilize o construtor vazio do domínio, ele é utilizado somente para serialização")]
        public Client()
        {
            // Starting with an empty list means a deserialized client with no addresses in its
            // JSON still has a non-null list.
            this.ClientAddresses = new List<ClientAddress>();
        }

        /// <summary>
        /// Copies each argument as given: nothing is trimmed, stripped or length-checked until
        /// Sanitaze is called.
        /// </summary>
        public Client(int clientID, string name, string contactFirstName, string contactLastName, string contactCpf, string cnpj, string ie, string email, string phone,
            bool active, string message, int siteID, int profileID, List<ClientAddress> clientAddresses)
        {
            this.ClientID = clientID;
            this.Name = name;
            this.ContactFirstName = contactFirstName;
            this.ContactLastName = contactLastName;
            this.ContactCpf = contactCpf;
            this.Cnpj = cnpj;
            this.Ie = ie;
            this.Email = email;
            this.Phone = phone;
            this.Active = active;
            this.Message = message;
            this.SiteID = siteID;
            this.ProfileID = profileID;
            // Stored as given and may be null, which GetBillingAddress and Sanitaze both accept.
            this.ClientAddresses = clientAddresses;
        }

        /// <summary>
        /// Blank or whitespace-only fields become null. Other fields are cut to a maximum length
        /// but keep their leading and trailing spaces. Lengths count UTF-16 chars, so a 260-char
        /// Name keeps its first 250.
        /// </summary>
        public void Sanitaze()
        {
            // IsNullOrWhiteSpace sends null, empty and whitespace-only text to null, so "   "
            // becomes null, while " Acme " is kept with its spaces.
            if (!string.IsNullOrWhiteSpace(this.Name))
            {
                this.Name = this.Name.Substring(0, Math.Min(this.Name.Length, MAX_LENGTH_COMPANY_NAME));
            }
            else
            {
                this.Name = null;
            }
            
            if (!string.IsNullOrWhiteSpace(this.Email))
            {
                // The literal 200 has the same value as MAX_LENGTH_EMAIL. Phone and the contact
                // names likewise use literals equal to their constants, so changing a constant
                // alone leaves those limits as they are.
                this.Email = this.Email.Substring(0, Math.Min(this.Email.Length, 200));
            }
            else
            {
                this.Email = null;
            }

            if (!string.IsNullOrWhiteSpace(this.Cnpj))
            {
                // Separators are removed before the cut, so "11.222.333/0001-81" (18 chars)
                // becomes "11222333000181", exactly 14 chars and kept whole. Spaces and other
                // characters are not removed and count toward the 14.
                this.Cnpj = this.Cnpj.Replace("-", "").Replace("/", "").Replace(".", "");
                this.Cnpj = this.Cnpj.Substring(0, Math.Min(this.Cnpj.Length, MAX_LENGTH_CNPJ));
            }
            else
            {
                this.Cnpj = null;
            }

            if (!string.IsNullOrWhiteSpace(this.Ie))
            {
                // Here the cut comes first and the separators go after, so a 60-char Ie with dots
                // in its first 50 chars ends up shorter than 50. Cnpj and ContactCpf strip first
                // and cut second.
                this.Ie = this.Ie.Substring(0, Math.Min(this.Ie.Length, MAX_LENGTH_IE)).Replace("-", "").Replace("/", "").Replace(".", "");
            }
            else
            {
                this.Ie = null;
            }
            
            if (!string.IsNullOrWhiteSpace(this.Phone))
            {
                this.Phone = this.Phone.Substring(0, Math.Min(this.Phone.Length, 100));
            }
            else
            {
                this.Phone = null;
            }

            if (!string.IsNullOrWhiteSpace(this.ContactFirstName))
            {
                this.ContactFirstName = this.ContactFirstName.Substring(0, Math.Min(this.ContactFirstName.Length, 100));
            }
            else
            {
                this.ContactFirstName = null;
            }

            if (!string.IsNullOrWhiteSpace(this.ContactLastName))
            {
                this.ContactLastName = this.ContactLastName.Substring(0, Math.Min(this.ContactLastName.Length, 200));
            }
            else
            {
                this.ContactLastName = null;
            }

            // Only '-' and '.' are removed here, while Cnpj and Ie also drop '/'.
            if (!string.IsNullOrWhiteSpace(this.ContactCpf))
            {
                // "123.456.789-09" becomes "12345678909", 11 chars, which fits
                // MAX_LENGTH_CONTACT_CPF exactly.
                this.ContactCpf = this.ContactCpf.Replace("-", "").Replace(".", "");
                this.ContactCpf = this.ContactCpf.Substring(0, Math.Min(this.ContactCpf.Length, MAX_LENGTH_CONTACT_CPF));
            }
            else
            {
                this.ContactCpf = null;
            }

            if (!string.IsNullOrWhiteSpace(this.Message))
            {
                this.Message = this.Message.Substring(0, Math.Min(this.Message.Length, MAX_LENGTH_MESSAGE));
            }
            else
            {
                this.Message = null;
            }

            // Each address is sanitized in place, and a null entry in the list would throw
            // NullReferenceException.
            if (this.ClientAddresses != null )
            {
                foreach (ClientAddress clientAddress in this.ClientAddresses)
                {
                    clientAddress.Sanitaze();
                }
            }
        }
    }
}
