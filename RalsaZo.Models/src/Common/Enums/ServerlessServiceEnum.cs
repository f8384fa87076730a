/*
 * Serverless services; Authorization, at 1, is the only member.
 */
namespace RalsaZo.Models.Common.Enums
{
    public enum ServerlessServiceEnum
    {
        Authorization = 1
    }
}
