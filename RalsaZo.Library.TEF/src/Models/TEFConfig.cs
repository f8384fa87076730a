/*
 * Holds TEF settings as plain properties: the provider type, string-valued connection, terminal,
 * store and coupon fields, and an install flag.
 */
namespace RalsaZo.Library.TEF.Models
{
    public class TEFConfig
    {
        public TEFTypeEnum TefType { get; set; }
        public string DocumentNumber { get; set; }

        /// <summary>
        /// These strings get no validation or defaults here, so unset ones stay null.
        /// </summary>
        public string PinpadPort { get; set; }
        public string ServerAddress { get; set; }
        public string Terminal { get; set; }
        public string Store { get; set; }
        public string Version { get; set; }
        public string CouponNumber { get; set; }
        public string CouponDate { get; set; }

        public bool IsInstall { get; set; }
    }
}
