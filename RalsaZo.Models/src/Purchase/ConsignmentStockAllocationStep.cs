namespace RalsaZo.Models.Purchase
{
    /// <summary>
    /// Step of a consignment's stock movement; the preview step moves stock out of the source.
    /// </summary>
    public enum ConsignmentStockAllocationStep
    {
        PREVIEW_STEP = 1,
    }
}
