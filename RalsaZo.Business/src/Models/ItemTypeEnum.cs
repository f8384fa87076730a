namespace RalsaZo.Models.Catalog
{
    /// <summary>
    /// Kind of catalog item: a plain item (simple) or a service.
    /// </summary>
    public enum ItemTypeEnum
    {
        Item = 1,
        Simple = Item,
        Service = 2
    }
}
