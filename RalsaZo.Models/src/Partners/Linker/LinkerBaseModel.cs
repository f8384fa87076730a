/*
 * Models the JSON shape of Linker partner replies: a base envelope with location, message, type,
 * error and detail lists, plus a paged response that adds page counters, volume strings and an
 * item list. The generic and untyped paged responses turn into each other through FromLinker.
 * FromLinker copies the paging fields, location, message, type and errors into the other form.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Linker
{
    public class LinkerBaseModel
    {
        public List<string> location { get; set; }
        public string message { get; set; }
        public string type { get; set; }
        public List<LinkerError> errors { get; set; }
        public List<LinkerMessage> detail { get; set; }

        /// <summary>
        /// Newtonsoft leaves this out of JSON. It is true only when errors is non-null and has at
        /// least one entry, so a null list and an empty list both read as no error.
        /// </summary>
        [JsonIgnore()]
        public bool HasError => errors != null && errors.Count > 0;
        /// <summary>
        /// Same test as HasError, applied to detail, and also left out of JSON.
        /// </summary>
        [JsonIgnore()]
        public bool HasDetail => detail != null && detail.Count > 0;


    }

    public class LinkerBaseMessage
    {
        public LinkerMessage message { get; set; }
    }

    public class LinkerMessage
    {
        public string title { get; set; }
        public string text { get; set; }
        public string msg { get; set; }
        public List<string> loc { get; set; }
    }

    [RalsaZo.Models.Common.IgnoreAngularGenerator]
    public class LinkerBaseResponse<T> : LinkerBaseModel
    {
        public string last_update { get; set; }
        public int previous_page { get; set; }
        public int current_page { get; set; }
        public int next_page { get; set; }
        public int total_pages { get; set; }
        public int total_items { get; set; }
        public int items_per_page { get; set; }
        public int page_size { get; set; }
        public string credit_volume { get; set; }
        public string debit_volume { get; set; }
        public string transaction_volume { get; set; }
        public List<T> items { get; set; }

        /// <summary>
        /// ConvertAll through FromT builds a new List&lt;object&gt; holding the same items, so a
        /// null items list stays null. The errors and location lists are passed on as the same
        /// instances.
        /// </summary>
        public LinkerBaseResponse FromLinker()
        {
            return new LinkerBaseResponse()
            {
                credit_volume = credit_volume,
                current_page = current_page,
                debit_volume = debit_volume,
                items = items?.ConvertAll(FromT),
                items_per_page = items_per_page,
                last_update = last_update,
                errors = errors,
                location = location,
                message = message,
                next_page = next_page,
                page_size = page_size,
                previous_page = previous_page,
                total_items = total_items,
                total_pages = total_pages,
                transaction_volume = transaction_volume,
                type = type
            };
        }
        /// <summary>
        /// Returns the item unchanged as object and serves as the ConvertAll delegate. Value-type
        /// items are boxed here.
        /// </summary>
        public object FromT(T t) => t;
    }

    public class LinkerBaseResponse : LinkerBaseModel
    {
        public string last_update { get; set; }
        public int previous_page { get; set; }
        public int current_page { get; set; }
        public int next_page { get; set; }
        public int total_pages { get; set; }
        public int total_items { get; set; }
        public int items_per_page { get; set; }
        public int page_size { get; set; }
        public string credit_volume { get; set; }
        public string debit_volume { get; set; }
        public string transaction_volume { get; set; }
        public List<object> items { get; set; }


        /// <summary>
        /// With T as object, items need no conversion. The result therefore shares this instance's
        /// item list, and changes made through either object show in both.
        /// </summary>
        public LinkerBaseResponse<object> FromLinker()
        {
            return new LinkerBaseResponse<object>()
            {
                credit_volume = credit_volume,
                current_page = current_page,
                debit_volume = debit_volume,
                items = items,
                items_per_page = items_per_page,
                last_update = last_update,
                errors = errors,
                location = location,
                message = message,
                next_page = next_page,
                page_size = page_size,
                previous_page = previous_page,
                total_items = total_items,
                total_pages = total_pages,
                transaction_volume = transaction_volume,
                type = type
            };
        }
    }
}
