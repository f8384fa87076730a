/*
 * Document kinds numbered contiguously 0 to 10; Personal, as 0, is what an unset field holds.
 */
namespace RalsaZo.Models.Partners.FitBank
{
    public enum DocumentTypeEnum
    {
        Personal = 0,
        SocialContract = 1,
        AddressProof = 2,
        ActionsContract = 3,
        CNH = 4,
        ElectronicCertificateICPBrazil = 5,
        EntrepreneurCertificate = 6,
        HiddenInHandPhoto = 7,
        Proof = 8,
        Visible = 9,
        VisibleBack = 10,
    }
}
