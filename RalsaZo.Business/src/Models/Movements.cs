namespace RalsaZo.Models.Stock
{
    /// <summary>
    /// Direction of a stock movement, as the InputOutputFactor it multiplies quantities by:
    /// 1 adds to stock, -1 takes from it. Input also equals an entry operation type (1).
    /// </summary>
    public enum Movements
    {
        Input = 1,
        Output = -1
    }
}
