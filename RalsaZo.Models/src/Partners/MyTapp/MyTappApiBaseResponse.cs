/*
 * Keeps the status, code, message and detail shared by replies; subclasses declare no
 * constructors, so they get the parameterless one.
 */
namespace RalsaZo.Models.Partners.MyTapp
{
    public class MyTappApiBaseResponse
    {
        public MyTappApiBaseResponse() { }

        /// <summary>
        /// Sets only code; status, message and detail stay null.
        /// </summary>
        public MyTappApiBaseResponse(string code)
        {
            this.code = code;
        }

        public int? status { get; set; }
        public string code { get; set; }
        public string message { get; set; }
        public string detail { get; set; }
    }
}
