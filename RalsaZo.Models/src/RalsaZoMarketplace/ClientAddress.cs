/*
 * Holds a client's postal address with length limits, a Brazil default country, and helpers to
 * format, compare, clean and validate it. The constructors and the copy constructor fill in
 * "Brasil" when no country is given, while Update stores every value as passed. Sanitaze nulls
 * blank fields, cuts each value to its MAX_LENGTH constant and reapplies the country default.
 * IsValid treats whitespace-only values as present, so it rejects them only after Sanitaze has
 * turned them into null. CheckHasChanges compares two addresses field by field, and the
 * GetAddressLine methods build display lines.
 */
using System;

namespace RalsaZo.Models.RalsaZoMarketplace
{
    public class ClientAddress
    {
        /// <summary>
        /// Maximum lengths applied by Sanitaze, which truncates longer values rather than rejecting
        /// them. Zipcode allows 8 characters once hyphens are removed, and State allows 2.
        /// </summary>
        public const int MAX_LENGTH_STREET = 200;
        public const int MAX_LENGTH_NUMBER = 50;
        public const int MAX_LENGTH_COMPLEMENT = 200;
        public const int MAX_LENGTH_QUARTER = 100;
        public const int MAX_LENGTH_ZIPCODE = 8;
        public const int MAX_LENGTH_CITY = 100;
        public const int MAX_LENGTH_STATE = 2;
        public const int MAX_LENGTH_COUNTRY = 50;
        public const int MAX_LENGTH_REFERENCE_NAME = 100;
        public const int MAX_LENGTH_RECEIVER_NAME = 100;

        /// <summary>
        /// ClientID and ClientAddressID are left out of CheckHasChanges, so addresses with
        /// different IDs can compare as unchanged.
        /// </summary>
        public int ClientID { get; set; }
        public int ClientAddressID { get; set; }
        public int AddressTypeID { get; set; }
        /// <summary>
        /// Nullable; CheckHasChanges treats null and 0 as the same value, as it does for
        /// SupplierID.
        /// </summary>
        public int? AddressErpID { get; set; }
        public string ReferenceName { get; set; }
        public string ReceiverName { get; set; }
        public string Street { get; set; }
        public string Number { get; set; }
        public string Complement { get; set; }
        public string Quarter { get; set; }
        public string Zipcode { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Country { get; set; }
        public int? SupplierID { get; set; }


        /// <summary>
        /// Não utilize o construtor vazio do domínio, ele é utilizado somente para serialização
        /// </summary>
        [Obsolete("Não utilize o construtor vazio do domínio, ele é utilizado somente para serialização")]
        public ClientAddress()
        {
        }

        /// <summary>
        /// Assigns every argument directly and replaces a null or empty country with "Brasil"; a
        /// whitespace-only country is kept.
        /// </summary>
        public ClientAddress(
                int clientAddressID,
                int clientID,
                int addressTypeId,
                int? addressErpID,
                string referenceName,
                string receiverName,
                string street,
                string number,
                string complement,
                string quarter,
                string zipcode,
                string city,
                string state,
                string country,
                int? supplierID
            )
        {

            ClientAddressID = clientAddressID;
            ClientID = clientID;
            AddressTypeID = addressTypeId;
            AddressErpID = addressErpID;
            ReferenceName = referenceName;
            ReceiverName = receiverName;
            Street = street;
            Number = number;
            Complement = complement;
            Quarter = quarter;
            Zipcode = zipcode;
            City = city;
            State = state;
            Country = ((!string.IsNullOrEmpty(country) ? country : "Brasil"));
            SupplierID = supplierID;
        }

        /// <summary>
        /// Copy constructor: copies each field from domain, applying the same "Brasil" fallback to
        /// an empty country. A null domain throws on the first property read.
        /// </summary>
        public ClientAddress(ClientAddress domain)
        {
            ClientAddressID = domain.ClientAddressID;
            ClientID = domain.ClientID;
            AddressTypeID = domain.AddressTypeID;
            AddressErpID = domain.AddressErpID;
            ReferenceName = domain.ReferenceName;
            ReceiverName = domain.ReceiverName;
            Street = domain.Street;
            Number = domain.Number;
            Complement = domain.Complement;
            Quarter = domain.Quarter;
            Zipcode = domain.Zipcode;
            City = domain.City;
            State = domain.State;
            Country = ((!string.IsNullOrEmpty(domain.Country) ? domain.Country : "Brasil"));
            SupplierID = domain.SupplierID;
        }

        /// <summary>
        /// Setters for the two IDs, which Update leaves untouched.
        /// </summary>
        public void SetAddressErpId(int? addressErpID)
        {
            AddressErpID = addressErpID;
        }

        public void SetClientAddressID(int clientAddressID)
        {
            ClientAddressID = clientAddressID;
        }

        /// <summary>
        /// Replaces the descriptive fields but not ClientID, ClientAddressID, AddressTypeID or
        /// AddressErpID. Unlike the constructors, it stores country as given, so a null country
        /// stays null until Sanitaze sets "Brasil".
        /// </summary>
        public void Update(
            string referenceName,
            string receiverName,
            string street,
            string number,
            string complement,
            string quarter,
            string zipcode,
            string city,
            string state,
            string country,
            int? supplierID)
        {
            ReferenceName = referenceName;
            ReceiverName = receiverName;
            Street = street;
            Number = number;
            Complement = complement;
            Quarter = quarter;
            Zipcode = zipcode;
            City = city;
            State = state;
            Country = country;
            SupplierID = supplierID;
        }

        /// <summary>
        /// Builds "Street, Number" and appends " - Complement" only when Complement is non-empty,
        /// e.g. "Rua A, 10 - Apto 2" or "Rua A, 10". A null Street or Number formats as empty text.
        /// </summary>
        public string GetAddressLine1()
        {
            if (String.IsNullOrEmpty(Complement))
            {
                return string.Format("{0}, {1}", Street, Number);
            }
            return string.Format("{0}, {1} - {2}", Street, Number, Complement);
        }

        /// <summary>
        /// Always prints all four parts, so null values leave empty segments, e.g. "01310100 -
        /// Centro - São Paulo - SP", or " - Centro - São Paulo - SP" with no zipcode.
        /// </summary>
        public string GetAddressLine2()
        {
            return string.Format("{0} - {1} - {2} - {3}",
                Zipcode,
                Quarter,
                City,
                State
            );
        }

        /// <summary>
        /// Returns true when the two addresses differ in anything other than ClientID and
        /// ClientAddressID. Two nulls are equal, and exactly one null counts as a change. String
        /// fields are compared exactly (ordinal, case-sensitive), so "Centro" vs "centro" or null
        /// vs "" counts as a change. The nullable IDs are defaulted to 0 before comparison.
        /// </summary>
        public static bool CheckHasChanges(ClientAddress address1, ClientAddress address2)
        {
            if (address1 == null && address2 == null)
            {
                return false;
            }
            else if (address1 == null && address2 != null)
            {
                return true;
            }
            else if (address1 != null && address2 == null)
            {
                return true;
            }
            if (address1.AddressTypeID != address2.AddressTypeID)
            {
                return true;
            }
            if ((address1.AddressErpID ?? 0) != (address2.AddressErpID ?? 0))
            {
                return true;
            }
            // Each string block runs only when at least one side is non-null. A one-sided null is
            // caught before Equals, so address1's value is non-null whenever Equals is reached.
            if (address1.ReferenceName != null || address2.ReferenceName != null)
            {
                if (address1.ReferenceName == null && address2.ReferenceName != null
                    || address1.ReferenceName != null && address2.ReferenceName == null
                    || !address1.ReferenceName.Equals(address2.ReferenceName))
                {
                    return true;
                }
            }
            if (address1.ReceiverName != null || address2.ReceiverName != null)
            {
                if (address1.ReceiverName == null && address2.ReceiverName != null
                    || address1.ReceiverName != null && address2.ReceiverName == null
                    || !address1.ReceiverName.Equals(address2.ReceiverName))
                {
                    return true;
                }
            }
            if (address1.Street != null || address2.Street != null)
            {
                if (address1.Street == null && address2.Street != null
                    || address1.Street != null && address2.Street == null
                    || !address1.Street.Equals(address2.Street))
                {
                    return true;
                }
            }
            if (address1.Number != null || address2.Number != null)
            {
                if (address1.Number == null && address2.Number != null
                    || address1.Number != null && address2.Number == null
                    || !address1.Number.Equals(address2.Number))
                {
                    return true;
                }
            }
            if (address1.Complement != null || address2.Complement != null)
            {
                if (address1.Complement == null && address2.Complement != null
                    || address1.Complement != null && address2.Complement == null
                    || !address1.Complement.Equals(address2.Complement))
                {
                    return true;
                }
            }
            if (address1.Quarter != null || address2.Quarter != null)
            {
                if (address1.Quarter == null && address2.Quarter != null
                    || address1.Quarter != null && address2.Quarter == null
                    || !address1.Quarter.Equals(address2.Quarter))
                {
                    return true;
                }
            }
            if (address1.Zipcode != null || address2.Zipcode != null)
            {
                if (address1.Zipcode == null && address2.Zipcode != null
                    || address1.Zipcode != null && address2.Zipcode == null
                    || !address1.Zipcode.Equals(address2.Zipcode))
                {
                    return true;
                }
            }
            if (address1.City != null || address2.City != null)
            {
                if (address1.City == null && address2.City != null
                    || address1.City != null && address2.City == null
                    || !address1.City.Equals(address2.City))
                {
                    return true;
                }
            }
            if (address1.State != null || address2.State != null)
            {
                if (address1.State == null && address2.State != null
                    || address1.State != null && address2.State == null
                    || !address1.State.Equals(address2.State))
                {
                    return true;
                }
            }
            if (address1.Country != null || address2.Country != null)
            {
                if (address1.Country == null && address2.Country != null
                    || address1.Country != null && address2.Country == null
                    || !address1.Country.Equals(address2.Country))
                {
                    return true;
                }
            }
            if ((address1.SupplierID ?? 0) != (address2.SupplierID ?? 0))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Handles each string field the same way: empty or whitespace-only becomes null, and any
        /// other value is cut to its MAX_LENGTH constant without trimming, e.g. a 250-character
        /// Street keeps its first 200. Country is finally reset to "Brasil" when left null, so it
        /// is never null afterwards.
        /// </summary>
        public void Sanitaze()
        {
            if (!string.IsNullOrWhiteSpace(this.Street))
            {
                this.Street = this.Street.Substring(0, Math.Min(this.Street.Length, ClientAddress.MAX_LENGTH_STREET));
            }
            else
            {
                this.Street = null;
            }
            if (!string.IsNullOrWhiteSpace(this.Number))
            {
                this.Number = this.Number.Substring(0, Math.Min(this.Number.Length, ClientAddress.MAX_LENGTH_NUMBER));
            }
            else
            {
                this.Number = null;
            }
            if (!string.IsNullOrWhiteSpace(this.Complement))
            {
                this.Complement = this.Complement.Substring(0, Math.Min(this.Complement.Length, ClientAddress.MAX_LENGTH_COMPLEMENT));
            }
            else
            {
                this.Complement = null;
            }
            if (!string.IsNullOrWhiteSpace(this.Quarter))
            {
                this.Quarter = this.Quarter.Substring(0, Math.Min(this.Quarter.Length, ClientAddress.MAX_LENGTH_QUARTER));
            }
            else
            {
                this.Quarter = null;
            }
            // Hyphens are removed before truncating, so "12345-678" becomes "12345678", exactly 8
            // characters. A zipcode made only of hyphens becomes an empty string, not null.
            if (!string.IsNullOrWhiteSpace(this.Zipcode))
            {
                string zipcode = this.Zipcode.Replace("-", "");
                this.Zipcode = zipcode.Substring(0, Math.Min(zipcode.Length, ClientAddress.MAX_LENGTH_ZIPCODE));
            }
            else
            {
                this.Zipcode = null;
            }
            if (!string.IsNullOrWhiteSpace(this.City))
            {
                this.City = this.City.Substring(0, Math.Min(this.City.Length, ClientAddress.MAX_LENGTH_CITY));
            }
            else
            {
                this.City = null;
            }
            if (!string.IsNullOrWhiteSpace(this.State))
            {
                // Keeps only the first two characters, e.g. "SPX" becomes "SP".
                this.State = this.State.Substring(0, Math.Min(this.State.Length, ClientAddress.MAX_LENGTH_STATE));
            }
            else
            {
                this.State = null;
            }
            if (!string.IsNullOrWhiteSpace(this.Country))
            {
                this.Country = this.Country.Substring(0, Math.Min(this.Country.Length, ClientAddress.MAX_LENGTH_COUNTRY));
            }
            else
            {
                this.Country = null;
            }
            if (!string.IsNullOrWhiteSpace(this.ReferenceName))
            {
                this.ReferenceName = this.ReferenceName.Substring(0, Math.Min(this.ReferenceName.Length, ClientAddress.MAX_LENGTH_REFERENCE_NAME));
            }
            else
            {
                this.ReferenceName = null;
            }
            if (!string.IsNullOrWhiteSpace(this.ReceiverName))
            {
                this.ReceiverName = this.ReceiverName.Substring(0, Math.Min(this.ReceiverName.Length, ClientAddress.MAX_LENGTH_RECEIVER_NAME));
            }
            else
            {
                this.ReceiverName = null;
            }
            // Runs after the country truncation, so a country blanked above still ends as
            // "Brasil".
            if (string.IsNullOrEmpty(this.Country))
            {
                this.Country = "Brasil";
            }
        }

        /// <summary>
        /// Requires Street, Number, Quarter, Zipcode, City and State to be non-empty; Complement,
        /// Country, ReferenceName and ReceiverName are optional. A whitespace-only value passes
        /// unless Sanitaze has already nulled it. Lengths are not checked here.
        /// </summary>
        public bool IsValid()
        {
            return !string.IsNullOrEmpty(this.Street)
                && !string.IsNullOrEmpty(this.Number)
                && !string.IsNullOrEmpty(this.Quarter)
                && !string.IsNullOrEmpty(this.Zipcode)
                && !string.IsNullOrEmpty(this.City)
                && !string.IsNullOrEmpty(this.State);
        }

    }
}
