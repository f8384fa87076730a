using System;

namespace CyraRel.Models
{
    /// <seealso cref="CyraRel.Models.BaseRequest" />
    public class GetConsumptionByOperationIDRequest : BaseRequest
    {
        /// <summary>
        /// Gets or sets the operation identifier.
        /// </summary>
        /// <value>
        /// The operation identifier.
        /// </value>
        public String OperationID { get; set; }
    }
}
