/*
 * Personal and company data fields numbered 0 to 27 without gaps; PhoneNumber is 0 and therefore
 * the default. Values are explicit, so reordering lines keeps each member's number.
 */
namespace RalsaZo.Models.Partners.FitBank
{
    public enum PersonInfoTypeEnum
    {
        PhoneNumber = 0,
        Email=1,
        NickName=2,
        FatherName=3,
        Country=4,
        BirthState=5,
        Gender=6,
        MaritalStatus=7,
        SpouseName=8,
        Occupation=9,
        PubliclyExposedPerson=10,
        FullName=11,
        BirthDate=12,
        MotherName=13,
        TradingName=14,
        ConstitutionDate=15,
        MonthlyIncome=16,
        CompanyType=17,
        LegalName=18,
        AddressLine=19,
        AddressLine2=20,
        ZipCode=21,
        CityName=22,
        State=23,
        AddressType=24,
        CountryOfResidence=25,
        Complement=26,
        Reference=27
    }
}
