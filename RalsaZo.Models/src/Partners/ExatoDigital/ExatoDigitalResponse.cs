/*
 * Plain data classes for one partner's company check response. FlashCheckResponse wraps a Result,
 * which carries an error flag and message, an overall validation_result_type and one result per
 * category. The Result also holds the company identity and a Summary block.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.ExatoDigital
{
    public class FlashCheckResponse
    {
        public Result result { get; set; }
        public string ReportUrl { get; set; }
    }

    public class Result
    {
        public string uid { get; set; }
        public string validation_result_type { get; set; }
        public bool error { get; set; }
        public string message { get; set; }
        public List<ValidationResultByCategory> validation_results_by_category { get; set; }
        public CompanyData company_data { get; set; }
        public Summary bloco_resumo { get; set; }
    }

    /// <summary>
    /// This class has the same name as RalsaZo.Models.Partners.FidelityProgram.CompanyData, so code
    /// that imports both namespaces must say which one it means.
    /// </summary>
    public class CompanyData
    {
        public string cnpj { get; set; }
        public string name { get; set; }
        public string secondary_name { get; set; }
        public bool is_matriz { get; set; }
    }

    public class Summary
    {
        public int alteracoes12_m { get; set; }
        public int capital_social { get; set; }
        public int estabelecimentos { get; set; }
        public int socios_quantidade { get; set; }
        public string ultima_atualizacao { get; set; }
    }

    public class ValidationResultByCategory
    {
        public string category_name { get; set; }
        public string validation_result_type { get; set; }
    }
}
