using System.Collections.Generic;
using System.Linq;

namespace RalsaZo.Models.Partners.Vindi.ViewModels
{
    /// <summary>
    /// Vindi answers a failed call with an "errors" list; the response types carry it here.
    /// </summary>
    public class BaseResponse
    {
        public List<Error> errors { get; set; }

        public bool hasErrors => errors != null && errors.Count > 0;

        public string getErrorMessage => hasErrors ? string.Join("; ", errors.Select(error => error.message)) : string.Empty;
    }
}
