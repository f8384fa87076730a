/*
 * Flat export row for a POS operation that pairs the POS, type and employee IDs each with a name,
 * plus the issue date.
 */
using System;


namespace RalsaZo.Models.Pos
{
    public class PosOperationExport
    {
        public int PosOperationID { get; set; }
        public int PosID { get; set; }
        public string Pos { get; set; }
        public int PosOperationTypeID { get; set; }
        public string PosOperationType { get; set; }
        public int EmployeeID { get; set; }
        public string Employee { get; set; }
        public DateTime IssueDate { get; set; }
    }
}
