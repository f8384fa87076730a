/*
 * Builds an HTML email from a merchant's sign-up form and sends it to one fixed partner mailbox.
 * The body comes from a template selected by source ID, and its bracketed placeholders are
 * replaced one after another with form values. Any exception raised while building or sending is
 * logged and swallowed, so the caller gets no signal that the email failed.
 */
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library.Models;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners.PayGo;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Reflection;

namespace RalsaZo.Business.Partners
{
    public class PayGoBusiness
    {
        #region - Properties -

        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        #endregion - Properties -

        #region - Constructors -

        public PayGoBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }
        #endregion - Constructors -

        #region - Methods -

        /// <summary>
        /// Text fields are HTML-encoded before insertion because the body is an HTML template.
        /// Counts are inserted as plain numbers, and the boolean becomes "Sim" or "Não".
        /// </summary>
        public void SendEmailJoinPayGo(PayGoMail mailPayGo)
        {
            try
            {
                var body = Application.GetEmailTemplate("UpStore\\UpStorePayGoCadastro.html", installAttributes.SourceId);
                body = body.Replace("[RazaoSocial]", WebUtility.HtmlEncode(mailPayGo.RazaoSocial));
                body = body.Replace("[NomeFantasia]", WebUtility.HtmlEncode(mailPayGo.NomeFantasia));
                body = body.Replace("[Cnpj]", WebUtility.HtmlEncode(mailPayGo.Cnpj));
                body = body.Replace("[AtividadeEstabelecimento]", WebUtility.HtmlEncode(mailPayGo.AtividadeEstabelecimento));
                body = body.Replace("[Endereco]", WebUtility.HtmlEncode(mailPayGo.Endereco));
                body = body.Replace("[Cep]", WebUtility.HtmlEncode(mailPayGo.Cep));
                body = body.Replace("[EnderecoCobranca]", WebUtility.HtmlEncode(mailPayGo.EnderecoCobranca));
                body = body.Replace("[CepCobranca]", WebUtility.HtmlEncode(mailPayGo.CepCobranca));
                body = body.Replace("[EmailCobranca]", WebUtility.HtmlEncode(mailPayGo.EmailCobranca));

                body = body.Replace("[NomeResponsavelLegal]", WebUtility.HtmlEncode(mailPayGo.NomeResponsavelLegal));
                body = body.Replace("[EmailResponsavelLegal]", WebUtility.HtmlEncode(mailPayGo.EmailResponsavelLegal));
                body = body.Replace("[CpfResponsavelLegal]", WebUtility.HtmlEncode(mailPayGo.CpfResponsavelLegal));
                body = body.Replace("[Telefone]", WebUtility.HtmlEncode(mailPayGo.Telefone));
                body = body.Replace("[Celular]", WebUtility.HtmlEncode(mailPayGo.Celular));
                body = body.Replace("[NumeroEstabelecimentos]", mailPayGo.NumeroEstabelecimentos.ToString());
                body = body.Replace("[JaPossuiPinPad]", (mailPayGo.JaPossuiPinPad ? "Sim" : "Não"));
                body = body.Replace("[QuantidadePinPad]", mailPayGo.QuantidadePinPad.ToString());
                // Names are joined with " | ", so entries A and B give "A | B". The Count check is
                // needed because Aggregate without a seed throws on an empty sequence; an empty
                // list clears the placeholder instead.
                if (mailPayGo.AdquirentesAfiliados.Count > 0)
                {
                    var adquirente = mailPayGo.AdquirentesAfiliados.Select(i => i.Adquirente).Aggregate((i, j) => i + " | " + j);
                    body = body.Replace("[Adquirentes]", WebUtility.HtmlEncode(adquirente));
                }
                else
                {
                    body = body.Replace("[Adquirentes]", "");
                }
                // The affiliate join works the same way, and the placeholder token [Afliados] must
                // match the template exactly or it stays in the email.
                if (mailPayGo.AdquirentesAfiliados.Count > 0)
                {
                    var afliados = mailPayGo.AdquirentesAfiliados.Select(i => i.Afiliado).Aggregate((i, j) => i + " | " + j);
                    body = body.Replace("[Afliados]", WebUtility.HtmlEncode(afliados));
                }
                else
                {
                    body = body.Replace("[Afliados]", "");
                }

                var emailConfig = EmailConfig.CreateFromAppSettings();
                // The sender address is derived from the install's domain and source ID, while the
                // recipient is a single fixed partner address.
                emailConfig.FromAddress = new MailAddress(Application.GetEmailRedirectClient(installAttributes.Domain, installAttributes.SourceId));
                emailConfig.ToAddressList.Add(new MailAddress("paygo@partners.example"));
                var attachments = new List<Attachment>();
                // The subject starts with the application name for this source ID in square
                // brackets.
                var subject = "[" + Application.GetApplicationName(installAttributes.SourceId) + "] Novo pedido de cadastro no PayGo";

                Application.SendEmail(logger, emailConfig, subject, body, true, attachments);
            }
            catch (Exception ex)
            {
                // The error is logged together with the current method and is not rethrown.
                logger.WriteError(ex, "Erro no método SendEmailJoinPayGo()", null, MethodBase.GetCurrentMethod());
            }
        }
        #endregion - Methods -
    }
}
