namespace RalsaZo.Models.Catalog
{
    public class ImportItem
    {
    }
}
