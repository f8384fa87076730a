/*
 * Marker attribute with no data; PagedList is one type carrying it.
 */
using System;

namespace RalsaZo.Models.Common
{
    public class IgnoreAngularGeneratorAttribute : Attribute
    {
        public IgnoreAngularGeneratorAttribute() { }
    }
}
