namespace RalsaZo.Models.Person
{
    public class EmployeeXls
    {
    }
}
