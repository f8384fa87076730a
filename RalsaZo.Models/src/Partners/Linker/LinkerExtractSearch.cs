/*
 * Extract search parameters for Linker, built through a chain of constructors that fill the date
 * range first and then the format, identity and contact details.
 */
using RalsaZo.Models.Partners.Linker.Enums;
using Newtonsoft.Json;
using System;

namespace RalsaZo.Models.Partners.Linker
{
    public class LinkerExtractSearch
    {
        private string _extractFormat;
        private ExtractFormatEnum _extractFormatEnum;
        public string cnpj { get; set; }
        public string cpf { get; set; }
        public int page { get; set; }
        public string name { get; set; }
        public string email { get; set; }
        /// <summary>
        /// Setting the text parses it, so "XLS" gives XLS and "xls" gives UNKNOWN. The enum stays
        /// CSV until format or ExtractFormatEnum is set.
        /// </summary>
        public string format
        {
            get { return _extractFormat; }
            set
            {
                _extractFormat = value;
                _extractFormatEnum = _extractFormatEnum.FromString(_extractFormat);
            }
        }

        [JsonIgnore]
        public ExtractFormatEnum ExtractFormatEnum
        {
            get { return _extractFormatEnum; }
            // Writes the enum name back to format, keeping both in step. Because of JsonIgnore,
            // format is the value that gets serialized.
            set 
            { 
                _extractFormat = value.ToString(); 
                _extractFormatEnum = value; 
            }
        }
        public string start { get; set; }
        public string end { get; set; }
        public string startDate { get; set; }
        public string endDate { get; set; }
        
        [Obsolete("Somente para serializer")]
        public LinkerExtractSearch() { }

        /// <summary>
        /// Each date is written twice, to start and startDate and to end and endDate, as
        /// yyyy-MM-dd.
        /// </summary>
        public LinkerExtractSearch(int page, DateTime start, DateTime end)
        {
            this.page = page;
            this.start = this.startDate = start.ToString("yyyy-MM-dd");
            this.end = this.endDate = end.ToString("yyyy-MM-dd");
        }
        
        public LinkerExtractSearch(int page, DateTime start, DateTime end, ExtractFormatEnum extractFormatEnum) : this(page, start, end)
            => ExtractFormatEnum = extractFormatEnum;

        /// <summary>
        /// Passes page 0 down the chain.
        /// </summary>
        public LinkerExtractSearch(string cpf, string cnpj, DateTime start, DateTime end, ExtractFormatEnum extractFormatEnum) : this(0, start, end, extractFormatEnum)
        {
            this.cpf = cpf;
            this.cnpj = cnpj;
        }

        /// <summary>
        /// Runs the full chain: dates, then format, then cpf and cnpj, then name and email.
        /// </summary>
        public LinkerExtractSearch(string cpf, string cnpj, string name, string email, ExtractFormatEnum extractFormatEnum, DateTime start, DateTime end) : this(cpf, cnpj, start, end, extractFormatEnum)
        {
            this.name = name;
            this.email = email;
        }
    }
}
