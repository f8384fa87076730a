using Ardalis.SmartEnum;

namespace RalsaZo.Models.Partners.BoaVista
{
    /// <summary>
    /// Pairs a dispute outcome code with its description. The description is limited to 20
    /// characters in storage.
    /// </summary>
    public class RemittanceContestationOcurrency
    {
        public int ContestationCode { get; set; }

        /// <summary>
        /// Field description is a NVARCHAR(20)
        /// </summary>
        public string Ocurrency { get; set; }
    }
}
