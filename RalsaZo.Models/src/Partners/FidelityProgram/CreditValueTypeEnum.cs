/*
 * Two value-kind enums for credit and points whose shared names carry different numbers:
 * DistributedPoints is 6 in the first and 2 in the second, PointsReceived 7 and 9, so casting
 * between them by number mislabels values.
 */
namespace RalsaZo.Models.Partners.FidelityProgram
{
    public enum CreditValueTypeEnum
    {
        TotalCredit = 1,
        DistributedCredit = 2,
        CanceledCredit = 3,
        Balance = 4,
        AmountCanceledPoints = 5,
        DistributedPoints = 6,
        PointsReceived = 7,
    }

    public enum PointsValueTypeEnum
    {
        TotalPoints = 1,
        DistributedPoints = 2,
        CanceledPoints = 3,
        Balance = 4,
        AmountCanceledPoints = 5,
        DotzBalanceOrPoints = 6,
        DotzReceivedPoints = 7,
        DotzUsedPoints = 8,
        PointsReceived = 9,
    }
}
