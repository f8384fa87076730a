/*
 * CertificateInfo pairs a GetVoucherStatusResponse with an IssueInfo. CreateVoucherResponse and
 * GetVoucherResponse have identical fields but are distinct types, so one is never assignable to
 * the other without copying.
 */
namespace RalsaZo.Models.Partners.Welvanor
{  
    public class CertificateInfo
    {
        public GetVoucherStatusResponse VoucherInfo { get; set; }
        public IssueInfo IssueInfo { get; set; }
    }

    public class CreateVoucherResponse
    {
        public int status { get; set; }
        public string mensagem { get; set; }
        public string hmac { get; set; }
        public string voucher { get; set; }
    }

    public class GetVoucherResponse
    {
        public int status { get; set; }
        public string mensagem { get; set; }
        public string hmac { get; set; }
        public string voucher { get; set; }
    }
}
