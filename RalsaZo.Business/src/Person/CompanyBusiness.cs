/*
 * Serves the current tenant's company data: the company record, its addresses, logo, person
 * attributes and CNAE codes. Most calls create a fresh CompanyDataAccess or
 * PersonAttributeDataAccess. The company record and the address list are cached through
 * RedisHelper under keys built from installAttributes.ClientId and kept for 120 minutes. They are
 * reloaded from the data access when the cache returns null or the caller forces a refresh.
 * SaveAddress writes through the data access and then rebuilds the address cache, so later
 * ListAddress calls see the change. The logo is downloaded from a per-client URL and returned as
 * Base64 only if it decodes as GIF, JPEG or PNG.
 */
using RalsaZo.Business.Configuration;
using RalsaZo.DataAccess.Person;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Person;
using RalsaZo.Models.General;
using System.Collections.Generic;
using System;
using RalsaZo.Utils;
using System.Linq;

namespace RalsaZo.Business.Person
{
    public class CompanyBusiness
    {
        /// <summary>
        /// Cache key templates; {0} is filled with installAttributes.ClientId so each tenant gets
        /// its own entries, e.g. ClientId 7 gives "Company_7".
        /// </summary>
        private const string CACHE_COMPANY_ADDRESS_LIST = "PersonCompanyAddressList_{0}";
        private const string CACHE_COMPANY = "Company_{0}";
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public CompanyBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Method used to save company address
        /// </summary>
        /// <param name="companyAddress">CompanyAddress object</param>
        /// <returns>CompanyAddress object</returns>
        public CompanyAddress SaveAddress(CompanyAddress companyAddress)
        {
            var companyDataAccess = new CompanyDataAccess(installAttributes, logger);
            var result = companyDataAccess.SaveAddress(companyAddress);
            // Forcing the refresh here overwrites the cached address list right after the write,
            // instead of letting the old list be served for up to 120 minutes.
            ListAddress(true);
            // Returns the address as re-read from storage, using the value returned by SaveAddress
            // as the address ID rather than the object passed in.
            return companyDataAccess.GetAddress(result);
        }

        /// <summary>
        /// Method used to retrieve all company addresses
        /// </summary>
        /// <param name="forceClearCache">Force clear cache</param>
        /// <returns>List of CompanyAddress object</returns>
        public List<CompanyAddress> ListAddress(bool forceClearCache = false)
        {
            var key = string.Format(CACHE_COMPANY_ADDRESS_LIST, installAttributes.ClientId);
            List<CompanyAddress> ret = null;
            // With forceClearCache the cache read is skipped, so ret stays null and the branch
            // below reloads the list and overwrites the cache entry.
            if (!forceClearCache)
            {
                ret = RedisHelper.GetCache<List<CompanyAddress>>(logger, key, null);
            }

            // Both a cache miss (null from RedisHelper) and a forced refresh end up here; the
            // fresh list is stored under the same key for 120 minutes.
            if (ret == null)
            {
                ret = new CompanyDataAccess(installAttributes, logger).ListAddress(false);
                RedisHelper.SetCache(logger, key, ret, TimeSpan.FromMinutes(120));
            }

            return ret;
        }

        /// <summary>
        /// Method used to retrieve company address
        /// </summary>
        /// <returns>CompanyAddress object</returns>
        public CompanyAddress GetAddress(int companyAddressID)
        {
            return new CompanyDataAccess(installAttributes, logger).GetAddress(companyAddressID);
        }

        /// <summary>
        /// Method used to return client address from company addresses
        /// </summary>
        /// <returns>ClientAddress object</returns>
        public ClientAddress GetAddressClientFromCompany()
        {
            // Only the first address returned by CompanyAddressBusiness.List() is used; any
            // further addresses are ignored.
            var companyAddress = new CompanyAddressBusiness(installAttributes, logger).List().FirstOrDefault();

            if (companyAddress == null)
            {
                // With no company address there is nothing to copy, so the call fails with an
                // exception whose message asks for the store's billing address to be registered.
                throw new Exception("Necessário cadastrar o endereço de faturamento da loja");
            }

            // Copies the company address fields onto a new ClientAddress; a missing CityIbgeCode
            // becomes 0, AddressID is set to 0 and the address is marked active.
            return new ClientAddress()
            {
                Address = companyAddress?.StreetName,
                Number = companyAddress?.StreetNumber,
                Complement = companyAddress?.AddressComplement,
                District = companyAddress?.Quarter,
                CityIbgeCode = companyAddress?.CityIbgeCode ?? 0,
                State = companyAddress?.StateUF,
                City = companyAddress?.City,
                Zipcode = companyAddress?.ZipCode,
                Country = companyAddress?.Country,
                AddressID = 0,
                AddressTypeID = 1,
                IsActive = true
            };
        }

        public string GetUrlLogo()
        {
            // The logo location is built from a fixed template with the ClientId as the folder;
            // nothing checks that the file exists.
            var logoFilePath = string.Format("https://cdn.example/files/{0}/profile/logo.png", installAttributes.ClientId);

            return logoFilePath;
        }

        /// <summary>
        /// Downloads the bytes from GetUrlLogo; any exception during the download is caught and
        /// null is returned instead, so callers must handle a missing logo.
        /// </summary>
        public byte[] GetByteArrayLogo()
        {
            var logoFilePath = GetUrlLogo();
            byte[] imageData = null;

            try
            {
                using (System.Net.WebClient wc = new System.Net.WebClient())
                {
                    imageData = wc.DownloadData(logoFilePath);
                }
            }
            catch (Exception)
            {
            }

            return imageData;
        }

        public string GetLogoBase64()
        {
            // Returns a Base64 string only when the download produced bytes and System.Drawing
            // reads them as GIF, JPEG or PNG; otherwise the result is null.
            byte[] imageBytes = GetByteArrayLogo();

            if (imageBytes != null)
            {
                var format = GetImageFormat(imageBytes);

                if (IsSupportedFormat(format))
                    return Convert.ToBase64String(imageBytes);
            }

            return null;
        }

        /// <summary>
        /// Decodes the bytes as an image only to read RawFormat; the stream and the image are both
        /// disposed before the method returns.
        /// </summary>
        private System.Drawing.Imaging.ImageFormat GetImageFormat(byte[] bytes)
        {
            using (var ms = new System.IO.MemoryStream(bytes))
            {
                using (var img = System.Drawing.Image.FromStream(ms))
                {
                    return img.RawFormat;
                }
            }
        }

        private bool IsSupportedFormat(System.Drawing.Imaging.ImageFormat format)
        {
            // ImageFormat.Equals compares the format Guid, so any image decoded as one of these
            // three formats passes, whatever its file name.
            return (format.Equals(System.Drawing.Imaging.ImageFormat.Gif) ||
                    format.Equals(System.Drawing.Imaging.ImageFormat.Jpeg) ||
                    format.Equals(System.Drawing.Imaging.ImageFormat.Png));
        }

        /// <summary>
        /// Method used to retrieve company
        /// </summary>
        /// <param name="forceClearCache">Force clear cache</param>
        /// <returns>Company object</returns>
        public Company Get(bool forceClearCache = false)
        {
            // Same cache pattern as ListAddress, under the "Company_{ClientId}" key with a
            // 120-minute lifetime.
            var key = string.Format(CACHE_COMPANY, installAttributes.ClientId);
            Company ret = null;

            if (!forceClearCache)
            {
                ret = RedisHelper.GetCache<Company>(logger, key, null);
            }

            if (ret == null)
            {
                ret = new CompanyDataAccess(installAttributes, logger).Get();
                RedisHelper.SetCache(logger, key, ret, TimeSpan.FromMinutes(120));
            }

            return ret;
        }

        /// <summary>
        /// Method used to retrieve company with address and documents
        /// </summary>
        /// <returns>Company object</returns>
        public Company GetFull()
        {
            // Not cached, unlike Get; every call reads through the data access.
            return new CompanyDataAccess(installAttributes, logger).GetFull();
        }

        /// <summary>
        /// Method used to retrieve company average revenue
        /// </summary>     
        /// <returns>Average revenue</returns>
        public double CompanyAverageRevenueGet()
        {
            return new CompanyDataAccess(installAttributes, logger).CompanyAverageRevenueGet();
        }

        /// <summary>
        /// Method used to retrieve all company person attributes
        /// </summary>
        /// <returns>List of PersonAttribute object</returns>
        public List<PersonAttribute> ListPersonAttribute()
        {
            // Both company attribute methods pass the constant 1 in the first argument, the
            // position where PersonBusiness.GetPersonAttribute passes a person ID.
            return new PersonAttributeDataAccess(installAttributes, logger).List(1);
        }

        /// <summary>
        /// Method used to retrieve a company person attribute
        /// </summary>
        /// <returns>PersonAttribute object</returns>
        public PersonAttribute GetPersonAttribute(int attributeType)
        {
            return new PersonAttributeDataAccess(installAttributes, logger).Get(1, attributeType);
        }

        /// <summary>
        /// Method used to retrieve the company subject name
        /// </summary>
        /// <returns>Subject name</returns>
        public string GetSubjectName(Company company)
        {
            // A null company is loaded directly from CompanyDataAccess.Get, bypassing the cache
            // that Get() uses.
            if (company == null)
            {
                var companyDataAccess = new CompanyDataAccess(installAttributes, logger);
                company = companyDataAccess.Get();
            }

            // AlternativeName is returned when it has any text; null or empty falls back to Name,
            // e.g. AlternativeName "" and Name "X Ltda" gives "X Ltda".
            if (!string.IsNullOrEmpty(company.AlternativeName))
            {
                return company.AlternativeName;
            }
            else
            {
                return company.Name;
            }
        }

        public List<CnpjDataCNAE> GetCNAES(string cnpj)
        {
            return new CompanyDataAccess(installAttributes, logger).GetCNAES(cnpj);
        }

        public object OldListDefaultValuesCompany(int id_company)
        {
            return new PersonAttributeDataAccess(installAttributes, logger).OldListDefaultValuesCompany(id_company);
        }

    }
}
