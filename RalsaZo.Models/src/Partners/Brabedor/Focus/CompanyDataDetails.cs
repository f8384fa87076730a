/*
 * Groups one company's data for one period: Period and a numeric Cnpj identify it, and six lists
 * hold the related detail records.
 */
using System;
using System.Collections.Generic;


namespace RalsaZo.Models.Partners.Brabedor.Focus
{
    public class CompanyDataDetails
    {
        public DateTime Period { get; set; }
        /// <summary>
        /// Stored as Int64 and not as a string, so any leading zeros are not kept.
        /// </summary>
        public Int64 Cnpj { get; set; }
        public List<CompanyDataInstall> CompanyDataInstall { get; set; }
        public List<CompanyDataItem> CompanyDataItem { get; set; }
        public List<CompanyDataService> CompanyDataService { get; set; }
        public List<CompanyDataClientType> CompanyDataClientType { get; set; }
        public List<CompanyDataTransactionalItem> CompanyDataTransactionalItem { get; set; }
        public List<CompanyDataAdmin> CompanyDataAdmin { get; set; }
    }
}
