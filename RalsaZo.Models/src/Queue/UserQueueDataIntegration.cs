/*
 * Holds request and response data as strings and a success flag.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Queue
{
    public class UserQueueDataIntegration
    {
        public String DataRequest { get; set; }
        public String DataResponse { get; set; }
        public Boolean IsSuccess { get; set; }

    }
}
