/*
 * Holds one store category as a tree node: Children nests subcategories,
 * CurrentFatherCategoryRefId names the parent by its reference id, and HasChildren is a separate
 * flag.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.B2cIntegration
{
    public class B2cCategory
    {
        public int B2cCategoryID { get; set; }
        
        public int B2cConfigurationID { get; set; }

        public string B2cCategoryRefId { get; set; }

        public string CategoryB2cName { get; set; }

        public bool HasChildren { get; set; }

        public string CurrentFatherCategoryRefId { get; set; }

        public List<B2cCategory> Children { get; set; }            
    }
}
