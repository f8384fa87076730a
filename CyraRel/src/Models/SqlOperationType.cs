/*
 * Three write modes by declaration order: Insert 0, InsertOrReplace 1, Update 2.
 */
namespace CyraRel.Models
{
    public enum SqlOperationType
    {
        Insert,
        InsertOrReplace,
        Update
    }
}
