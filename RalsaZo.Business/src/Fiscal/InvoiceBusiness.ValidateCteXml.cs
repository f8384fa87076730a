/*
 * Validates a CTe XML string against the candidate XSD schemas chosen by its version and file
 * name, returning the first passing result or all failures merged.
 */
using System.Xml.Linq;
using RalsaZo.Models.Fiscal;
using RalsaZo.Utils;
using FluentResults;

namespace RalsaZo.Business.Fiscal
{
    public partial class InvoiceBusiness
    {
        public  Result ValidateCteXml(string xml, string filename)
        {
            XDocument doc = XDocument.Parse(xml);

            int version = this.GetCteVersion(doc);

            // A zero version fails before any schema is tried.
            if (version == 0)
            {
                return Result.Fail("Versão da nota não encontrado.");
            }
            else if (version >= 100)
            {
                // Integer division shortens three-digit versions, e.g. 400 becomes 4.
                version /= 100;
            }
            var xsdSchemas = Application.GetXsdFilePath(InvoiceModelEnum.CTe, version, filename);
            Result ret = null;

            foreach (var schema in xsdSchemas)
            {
                var result = XmlHelper.ValidateSchema(doc, schema);

                if (result.IsSuccess)
                {
                    return result;
                }

                // Failures accumulate, so the caller sees every schema's errors when none passes.
                ret = ret == null ? result : Result.Merge(ret, result);
            }

            return ret;
        }
    }
}
