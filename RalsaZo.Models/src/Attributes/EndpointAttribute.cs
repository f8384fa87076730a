/*
 * Custom attribute with one Pagination number, which stays 0 unless set as a named argument.
 */
using System;

namespace RalsaZo.Models.Attributes
{
    public class EndpointAttribute : Attribute, ICustomAttribute
    {
        public int Pagination
        {
            get;
            set;
        }

        public EndpointAttribute()
        {
        }
    }
}
