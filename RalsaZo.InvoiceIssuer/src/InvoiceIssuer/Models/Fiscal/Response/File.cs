/*
 * Pairs the JSON and XML text of a request with those of its response; the constructor creates
 * both holders, so neither starts out null.
 */
namespace RalsaZo.InvoiceIssuer.Models.Fiscal.Response
{
    public class File
    {
        public File()
        {
            request = new Type();
            response = new Type();
        }

        public Type request { get; set; }
        public Type response { get; set; }

        public class Type
        {
            public string json { get; set; }
            public string xml { get; set; }
        }
    }
}
