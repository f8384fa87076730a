/*
 * Groups nested response types. Each derives from BaseResponse, so it inherits the success flag
 * and the filtered message and errorMessage, and each adds one typed Item. The items are the
 * partner models' register, verify and confirm payloads, a bool for saving an account, and a
 * Confirmed record.
 */
using RalsaZo.Models.Partners;
using RalsaZo.Models.Tecban.Base;
using static RalsaZo.Models.Tecban.Base.BaseResponse;

namespace RalsaZo.Models.Tecban
{
    public class TecBan
    {
        #region Response        
        public class RegisterResponse : BaseResponse
        {
            public RalsaZo.Models.Partners.TecBan.Register Item { get; set; }
        }
        public class VerifyResponse : BaseResponse
        {
            public RalsaZo.Models.Partners.TecBan.Verify Item { get; set; }
        }
        public class ConfirmResponse : BaseResponse
        {
            public RalsaZo.Models.Partners.TecBan.Confirm Item { get; set; }
        }
        public class SaveAccountResponse : BaseResponse
        {
            public bool Item { get; set; }
        }
        public class ConfirmedResponse : BaseResponse
        {
            public Confirmed Item { get; set; }
        }
        #endregion
    }
}
