/*
 * Error reply body: the list of MoipError entries under an errors key.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners
{
    public class MoipErrorContent
    {
        public List<MoipError> errors { get; set; }
    }
}
