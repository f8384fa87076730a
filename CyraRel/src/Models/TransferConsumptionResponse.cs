namespace CyraRel.Models
{
    /// <summary>
    /// Carries only the three failure flags. No consumption is returned.
    /// </summary>
    public class TransferConsumptionResponse : BaseResponse
    {
        public bool ErrorInvalidApprovalUser { get; set; }

        public bool ErrorInvalidBarTabFrom { get; set; }

        public bool ErrorInvalidBarTabTo { get; set; }
    }
}
