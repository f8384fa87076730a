/*
 * Holds one operation type as an ID and a name.
 */
namespace RalsaZo.Models.Pos
{
    public class PosOperationType
    {
        public int PosOperationTypeID { get; set; }
        public string Name { get; set; }
    }
}
