/*
 * Declares an empty class that carries no data.
 */
namespace RalsaZo.Models.Configuration
{
    public class Consultant
    {
    }
}
