/*
 * Partner credential types 1, 2, 4 and 5; no member takes 3.
 */
namespace RalsaZo.Models.Partners
{
    public enum CredentialTypeEnum
    {
        Epic = 1,

        Full = 2,

        LorlatixBox = 4,

        PreSale = 5
    }
}
