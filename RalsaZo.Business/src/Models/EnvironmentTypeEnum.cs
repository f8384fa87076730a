namespace RalsaZo.Models.Fiscal
{
    /// <summary>
    /// Environment sent to the invoice issuer, numbered as the SEFAZ tpAmb field (1 production,
    /// 2 homologation).
    /// </summary>
    public enum EnvironmentTypeEnum
    {
        Prod = 1,
        Dev = 2
    }
}
