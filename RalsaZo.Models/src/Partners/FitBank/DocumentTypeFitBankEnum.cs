/*
 * Document kinds with explicit numbers that skip 9, 10 and 12, so those integers cast to unnamed
 * values; IdentityDocumentFront, at 0, is the default.
 */
namespace RalsaZo.Models.Partners.FitBank
{
    public enum DocumentTypeFitBankEnum
    {
        IdentityDocumentFront=0,
        CPF=1,
        ProofOfresidence=2,
        CNHFront=3,
        CNPJ=4,
        SocialContract=5,
        LetterOfAttorney=6,
        IdentityDocumentBack=7,
        DocumentError=8,
        ConstitutiveAct=11,
        Other=13,
        Selfie=14,
        ElectionMinute=15,
        CNHBack=16,
        CompanyAnnualBilling=17,
        TermOfHeadMunicipalExecutiveBranch=18,
        TermOfHeadMunicipalLegislature=19,
        ActHighestRepresentative=20,
        MonthlyIncome=21,
    }
}
