namespace RalsaZo.Models.Stock
{
    /// <summary>
    /// StorageTypeID of the stock location that stands for a virtual store (value is a guess).
    /// </summary>
    public enum StorageTypeEnum
    {
        VirtualStore = 2,
    }
}
