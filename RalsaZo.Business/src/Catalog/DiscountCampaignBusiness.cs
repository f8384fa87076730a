/*
 * Manages discount campaigns and emails their coupons, with data calls going to a
 * DiscountCampaignDataAccess created for each call from the stored install attributes and logger.
 * SendEmailDiscountCoupon reloads the campaign and keeps only coupons tied to a user. Depending on
 * ConfigurationID, it then either matches those coupons to newsletter recipients by name or sends
 * one shared coupon to a given client list. Each message body comes from GetTemplateCoupon, which
 * fills the placeholders of an HTML template with the campaign's email settings, the discount and
 * the coupon code.
 */
namespace RalsaZo.Business.Catalog
{
    using RalsaZo.DataAccess.Catalog;
    using RalsaZo.DataAccess.Report.Person;
    using RalsaZo.Erp.Interfaces.Logging;
    using RalsaZo.Extensions;
    using RalsaZo.Library;
    using RalsaZo.Models.Catalog;
    using RalsaZo.Models.Common;
    using RalsaZo.Models.Person;
    using RalsaZo.Models.Report;
    using RalsaZo.Utils;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Mail;

    public class DiscountCampaignBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public DiscountCampaignBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public DiscountCampaign Get(int discountCampaignID)
        {
            return new DiscountCampaignDataAccess(this.installAttributes, this.logger).Get(discountCampaignID);
        }

        public PagedList<DiscountCampaign> GetPagedList(int page = 1, int pageSize = 20, string name = null, DateTime? startDate = null, DateTime? endDate = null, bool? active = null, int? typeID = null, byte? configurationID = null)
        {
            return new DiscountCampaignDataAccess(this.installAttributes, logger).GetPagedList(page, pageSize, name, startDate, endDate, active, typeID, configurationID);
        }

        /// <summary>
        /// A zero DiscountCampaignID means insert. changeStatus reaches only the update path, and
        /// the caller's own instance is returned.
        /// </summary>
        public DiscountCampaign Save(DiscountCampaign discountCampaign, bool? changeStatus)
        {
            if (discountCampaign.DiscountCampaignID == 0)
            {
                new DiscountCampaignDataAccess(this.installAttributes, this.logger).Insert(discountCampaign);
            }
            else
            {
                new DiscountCampaignDataAccess(this.installAttributes, this.logger).Update(discountCampaign, changeStatus);
            }

            return discountCampaign;
        }

        /// <summary>
        /// The clients argument is used only when ConfigurationID is not 1; in that case recipients
        /// come from the newsletter report instead.
        /// </summary>
        public void SendEmailDiscountCoupon(int discountCampaignID, List<Client> clients)
        {
            DiscountCampaignDataAccess discountCampaignDataAccess = new DiscountCampaignDataAccess(installAttributes, logger);
            DiscountCampaign discountCampaign = discountCampaignDataAccess.Get(discountCampaignID);
            DiscountCampaignEmail discountCampaignEmail = discountCampaign.DiscountCampaignEmail;

            // With no coupon collection the method returns before any sender or template is
            // prepared, so no email is sent.
            if (discountCampaign.DiscountCampaignCoupons == null)
                return;

            // The UserID filter runs before the branch split, so both the name matching and the
            // single-coupon path see only user-linked coupons.
            discountCampaign.DiscountCampaignCoupons = discountCampaign.DiscountCampaignCoupons.Where(x => x.UserID.HasValue).ToList();

            List<Attachment> attachmentsList = null;
            EmailConfig emailConfig = EmailConfig.CreateFromAppSettings(null);
            // One EmailConfig is built once and reused for every message. Only its To address
            // changes per send, so this sender applies to all emails.
            emailConfig.FromAddress = new MailAddress(Application.GetEmailRedirectClient(installAttributes.Domain, installAttributes.SourceId));

            if (discountCampaign.ConfigurationID == 1)
            {
                ReportPersonDataAccess reportPersonDataAccess = new ReportPersonDataAccess(installAttributes, logger);
                List<ReportPersonNewsletter> reportPersonNewsletterList = reportPersonDataAccess.ListByEcommerce();

                foreach (DiscountCampaignCoupon coupon in discountCampaign.DiscountCampaignCoupons)
                {
                    // A coupon is matched to a recipient by comparing its UserName with the report
                    // row's Name, and the first match wins. Coupons with no match are skipped
                    // without logging.
                    ReportPersonNewsletter reportPersonNewsletter = reportPersonNewsletterList.FirstOrDefault(x => x.Name == coupon.UserName);

                    if (reportPersonNewsletter != null)
                    {
                        // Each send has its own try/catch, so a failed message is logged and the
                        // loop continues with the next coupon instead of aborting the batch.
                        try
                        {
                            emailConfig.To = reportPersonNewsletter.Email;
                            // variáveis que serão manipuladas durante envio do e-mail
                            string emailMessageBody = GetTemplateCoupon(discountCampaignEmail, reportPersonNewsletter.Name, discountCampaign.DiscountValue, discountCampaign.IsPercentage, coupon.Code);

                            // realiza o envio do e-mail
                            Application.SendEmail(logger, emailConfig, discountCampaignEmail.EmailSubject, emailMessageBody, true, attachmentsList);
                        }
                        catch (Exception ex)
                        {
                            // Salva log caso erro no envio do e-mail
                            logger.WriteError(ex, "Erro no método SendEmailCoupon()", "Erro ao enviar e-mail de cupom de desconto: " + ex.Message, System.Reflection.MethodBase.GetCurrentMethod());
                        }
                    }
                }
            }
            else
            {
                // Every client receives the same code, taken from the first coupon left after the
                // UserID filter. If none are left, nothing is sent.
                DiscountCampaignCoupon coupon = discountCampaign.DiscountCampaignCoupons.FirstOrDefault();

                if (coupon == null)
                    return;

                foreach (Client item in clients)
                {
                    try
                    {
                        emailConfig.To = item.Email;
                        // variáveis que serão manipuladas durante envio do e-mail
                        string emailMessageBody = GetTemplateCoupon(discountCampaignEmail, item.Name, discountCampaign.DiscountValue, discountCampaign.IsPercentage, coupon.Code);

                        // realiza o envio do e-mail
                        Application.SendEmail(logger, emailConfig, discountCampaignEmail.EmailSubject, emailMessageBody, true, attachmentsList);
                    }
                    catch (Exception ex)
                    {
                        // Salva log caso erro no envio do e-mail
                        logger.WriteError(ex, "Erro no método SendEmailCoupon()", "Erro ao enviar e-mail de cupom de desconto: " + ex.Message, System.Reflection.MethodBase.GetCurrentMethod());
                    }
                }
            }

        }

        public void Delete(int discountCampaignID)
        {
            new DiscountCampaignDataAccess(this.installAttributes, this.logger).Delete(discountCampaignID);
        }

        /// <summary>
        /// Each placeholder is replaced by one call in a fixed chain. [Discount] drops the decimals
        /// for whole amounts and otherwise uses two-decimal formatting: 10 becomes "10" and 12.5
        /// becomes "12.50", with separators following the current culture. [IsPercentage] and
        /// [IsValue] always get opposite values, "contents" and "none". "[Discount]" includes its
        /// closing bracket, so it never matches inside "[DiscountValue]" or "[DiscountCents]".
        /// </summary>
        private string GetTemplateCoupon(DiscountCampaignEmail discountCampaignEmail, string clientName, decimal discountValue, bool isPercentage, string code)
        {
            return Application.GetEmailTemplate("DiscountCouponEcommerce.html", installAttributes.SourceId)
                .Replace("[EmailUrlImage]", discountCampaignEmail.EmailUrlImage)
                .Replace("[EmailColor]", discountCampaignEmail.EmailColor)
                .Replace("[EmailTitle]", discountCampaignEmail.EmailTitle)
                .Replace("[EmailDescription]", discountCampaignEmail.EmailDescription)
                .Replace("[EmailMessage]", discountCampaignEmail.EmailMessage)
                .Replace("[EmailTextButton]", discountCampaignEmail.EmailTextButton)
                .Replace("[EmailLinkButton]", discountCampaignEmail.EmailLinkButton)
                .Replace("[EmailColorButton]", discountCampaignEmail.EmailColorButton)
                .Replace("[IsPercentage]", isPercentage ? "contents" : "none")
                .Replace("[IsValue]", isPercentage ? "none" : "contents")
                .Replace("[Discount]", discountValue % 1 == 0 ? discountValue.ToString() : discountValue.ToString("N2"))
                .Replace("[DiscountValue]", discountValue.IntValue().ToString())
                .Replace("[DiscountCents]", discountValue.DecimalValue().ToString())
                .Replace("[Cliente]", clientName)
                .Replace("[Code]", code);
        }
    }
}
