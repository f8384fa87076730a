/*
 * A named storage type with an ID and a predefined flag.
 */
namespace RalsaZo.Models.Stock
{
    public class StorageType
    {
        public int StorageTypeID { get; set; }
        public string Name { get; set; }
        public bool IsPreDefined { get; set; }
    }
}
