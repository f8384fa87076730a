/*
 * Groups the logging, configuration, AWS, PDF, SMTP, company and WhatsApp services that
 * debt-collection logic depends on, receiving each through the constructor and holding it in a
 * read-only field.
 */
using RalsaZo.Business.Person;
using RalsaZo.Utils;

namespace RalsaZo.Business.Financial;

public class DebtCollectionBusiness
{
    private readonly ILoggerFennovio loggerFennovio;
    private readonly IConfigurationFennovio configurationFennovio;
    private readonly AwsFennovio awsFennovio;
    private readonly PdfFennovio pdfFennovio;
    private readonly SmtpFennovio smtpFennovio;
    /// <summary>
    /// CompanyBusiness comes from the RalsaZo.Business.Person namespace imported above.
    /// </summary>
    private readonly CompanyBusiness companyBusiness;
    private readonly MundialeWhatsAppBusiness mundialeWhatsAppBusiness;

    /// <summary>
    /// Stores each argument exactly as given, with no validation; because the fields are readonly,
    /// this is the only place they can be set.
    /// </summary>
    public DebtCollectionBusiness(ILoggerFennovio loggerFennovio,
                                  IConfigurationFennovio configurationFennovio,
                                  AwsFennovio awsFennovio,
                                  PdfFennovio pdfFennovio,
                                  SmtpFennovio smtpFennovio,
                                  CompanyBusiness companyBusiness,
                                  MundialeWhatsAppBusiness mundialeWhatsAppBusiness)
    {
        this.loggerFennovio = loggerFennovio;
        this.configurationFennovio = configurationFennovio;
        this.awsFennovio = awsFennovio;
        this.pdfFennovio = pdfFennovio;
        this.smtpFennovio = smtpFennovio;
        this.companyBusiness = companyBusiness;
        this.mundialeWhatsAppBusiness = mundialeWhatsAppBusiness;
    }
}
