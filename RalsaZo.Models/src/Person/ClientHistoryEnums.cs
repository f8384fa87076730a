/*
 * Client history enums for opportunity stage (0 to 7), record origin and record status.
 */
namespace RalsaZo.Models.Person
{
    public enum ClientHistoryOportunityEnum
    {
        History = 0,

        Contact = 1,

        Prospect = 2,

        InitialTrading = 3,

        IntermediateTrading = 4,

        AdvancedTrading = 5,

        Success = 6,

        Failure = 7
    }

    public enum ClientHistoryOriginEnum
    {
        SaleOrder = 8,
        /// <summary>
        /// SaleBudget is -8, the negation of SaleOrder's 8, so the two differ only by sign.
        /// </summary>
        SaleBudget = -8,
        ECommerce = 10,
        PDV = 7
    }

    public enum ClientHistoryStatusEnum
    {
        Deleted = 0,
        Undone = 1,
        Done = 2
    }
}
