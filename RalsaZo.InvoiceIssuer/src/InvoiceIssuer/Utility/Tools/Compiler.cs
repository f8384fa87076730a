using HandlebarsDotNet;
using System.Collections.Generic;
using System.IO;

namespace RalsaZo.InvoiceIssuer.Utility.Tools
{
    /// <summary>
    /// Binds named values into a print template (Handlebars syntax: {{data.CompanyName}},
    /// {{#each data.ItemsFormatted}}...{{/each}}). A key added twice keeps the last value.
    /// </summary>
    public class Compiler
    {
        private readonly Dictionary<string, object> keys = new Dictionary<string, object>();

        public Compiler AddKey(string name, object value)
        {
            keys[name] = value;
            return this;
        }

        /// <summary>
        /// Reads the template file at path and returns it with the keys bound.
        /// </summary>
        public string CompileXml(string path)
        {
            var template = Handlebars.Compile(File.ReadAllText(path));
            return template(keys);
        }
    }
}
