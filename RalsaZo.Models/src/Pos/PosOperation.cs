/*
 * Describes one POS operation: its POS, type, operator, date, authorizing user, parent operation
 * and status flags. It also holds display names and a list of detail rows.
 */
using System;
using System.Collections.Generic;


namespace RalsaZo.Models.Pos
{
    public class PosOperation
    {
        public int PosOperationID { get; set; }
        public int PosID { get; set; }
        public int PosOperationTypeID { get; set; }
        public int OperatorID { get; set; }
        public DateTime PosOperationDate { get; set; }
        public int OperationSource { get; set; }
        public int AuthorizationUserID { get; set; }
        /// <summary>
        /// Related operations are kept in one string, and its format is not defined here.
        /// </summary>
        public string RelateOperations { get; set; }
        public int ParentPosOperationID { get; set; }
        public string OfflineID { get; set; }
        public bool IsCouponCanceled { get; set; }
        public bool OperationCloseHidden { get; set; }
        public bool OperationClosed { get; set; }

        /// <summary>
        /// These names are display copies of the IDs above, and nothing here keeps the two sets in
        /// step.
        /// </summary>
        public string PosName { get; set; }
        public string OperatorName { get; set; }
        public string OperatorAlternativeName { get; set; }
        public string PosOperationType { get; set; }
        public string AuthorizationUserName { get; set; }
        public string AuthorizationUserAlternativeName { get; set; }
        public List<PosOperationDetail> PosOperationDetails { get; set; }
    }
}
