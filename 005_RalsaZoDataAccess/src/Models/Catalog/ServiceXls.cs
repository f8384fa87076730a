namespace RalsaZo.Models.Catalog
{
    public class ServiceXls
    {
    }
}
