/*
 * Three enums numbered implicitly from 0, so Legal, Female and Client are each type's default.
 */
namespace RalsaZo.Models.Person
{
    public enum PersonEntityTypesEnum
    {
        Legal,
        Individual,
        NotRecognized,
        Undefined,
    }

    public enum PersonGendersEnum
    {
        Female,
        Male
    }

    public enum PersonTypesEnum
    {
        Client, Supplier, Employee
    }
}
