/*
 * Credential types numbered from one, so a default zero matches no member.
 */
namespace RalsaZo.Models.Security
{
public enum CredentialTypesEnum
{
    Facebook = 1,
    Google = 2,
    Vivo = 3,
    Brabedor = 4,
    Email = 5,
    GARVENIX = 6,
    RalsaZoAppAndroid = 7,
    VivoClientEmail = 8,
}
}
