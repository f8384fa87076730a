/*
 * Generic page wrapper that adds a total count, next and previous cursors typed as object, and the
 * page's results list.
 */
using RalsaZo.Models.Common;
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Belvo
{
    [IgnoreAngularGenerator]
    public class BasePagedResponse<T>:BaseResponse
    {
        public int count { get; set; }
        public Object next { get; set; }
        public Object previous { get; set; }
        public List<T> results { get; set; }
    }
}
