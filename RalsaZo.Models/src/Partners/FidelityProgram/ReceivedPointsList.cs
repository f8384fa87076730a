/*
 * Groups ReceivedPointsItem records with the decimal DistributedPoints and TotalPoints figures
 * kept beside the list.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.FidelityProgram
{
    public class ReceivedPointsList
    {
        public List<ReceivedPointsItem> ReceivedPointsItems { get; set; }
        public decimal DistributedPoints { get; set; }
        public decimal TotalPoints { get; set; }
    }
}
