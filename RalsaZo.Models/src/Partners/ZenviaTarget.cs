/*
 * Holds one message target with an optional person link.
 */
namespace RalsaZo.Models.Partners
{
    public class ZenviaTarget
    {
        #region [ Fields ]

        public int ID { get; set; }

        public int? PersonID { get; set; }

        public string PersonName { get; set; }

        public string PhoneNumber { get; set; }

        #endregion

        /// <summary>
        /// Declaring the three-argument constructor removes the implicit parameterless one, so this
        /// constructor keeps new ZenviaTarget() and object initializers working.
        /// </summary>
        public ZenviaTarget()
        {
        }

        public ZenviaTarget(string personName, string phoneNumber, int? personId)
        {
            PersonName = personName;
            PhoneNumber = phoneNumber;
            // A null personId leaves PersonID null.
            if (personId.HasValue)
            {
                PersonID = personId;
            }
        }
    }
}
