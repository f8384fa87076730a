namespace RalsaZo.Library.TEF.Models.PayGo
{
    /// <summary>
    /// One name/value pair of a PayGo result (PWINFO_* names).
    /// </summary>
    public class PayGoParameter
    {
        public string parameterName { get; set; }
        public string parameterValue { get; set; }
    }
}
