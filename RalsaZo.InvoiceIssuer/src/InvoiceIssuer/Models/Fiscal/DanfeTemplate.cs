/*
 * Pairs a template type with its template content held as a string.
 */
using RalsaZo.Models.Fiscal;

namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    public class DanfeTemplate
    {

        public TemplateTypeEnum templateType { get; set; }

      
        public string template { get; set; }
    }
}
