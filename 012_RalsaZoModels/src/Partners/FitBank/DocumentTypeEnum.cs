namespace RalsaZo.Models.Partners.FitBank
{
    /// <summary>
    /// Personal is zero and so the default when unset.
    /// </summary>
    public enum DocumentTypeEnum
    {
        Personal = 0,
        SocialContract = 1,
        AddressProof = 2,
    }
}
