/*
 * Three check states; NotChecked is 0, so an unset field reads as NotChecked.
 */
namespace CyraRel.Models
{
    public enum LocalServerErpStatus
    {
        NotChecked,
        Correct,
        Invalid
    }
}
