/*
 * Holds address components and a geometry, both with lowercase names.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Location.ZipCodePartner
{
    public class Result
    {
        public List<Address_Components> address_components { get; set; }
        public Geometry geometry { get; set; }
    }
}
