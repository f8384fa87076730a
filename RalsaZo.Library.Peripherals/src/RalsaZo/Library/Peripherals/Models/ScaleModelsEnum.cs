namespace RalsaZo.Library.Peripherals.Models
{
    /// <summary>
    /// Scale models CyraRel can drive; the names are the values stored in the registry.
    /// </summary>
    public enum ScaleModelsEnum
    {
        Null,
        UranoPOP,
        ToledoPrix
    }
}
