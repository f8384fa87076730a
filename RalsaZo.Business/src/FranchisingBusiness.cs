/*
 * Sends one authenticated POST to the franchising API asking it to save suppliers for the
 * company's franchise main company. Nothing is sent when no main company is configured, and every
 * failure is logged rather than returned.
 */
using System;
using System.Net;
using System.Text;
using RalsaZo.Business.Configuration;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.RalsaZoMain;
using RalsaZo.Utils;
using RestSharp;
using Exception = System.Exception;

namespace RalsaZo.Business
{
  public class FranchisingBusiness
  {
    private readonly InstallAttributes installAttributes;
    private readonly ILogger logger;

    public FranchisingBusiness(InstallAttributes installAttributes, ILogger logger)
    {
      this.installAttributes = installAttributes;
      this.logger = logger;
    }

    public void RequestSupplierFill()
    {
      try
      {
        // Company configuration record 1 decides through FranchisingMainCompanyID whether any
        // request is sent.
        var companyConfiguration = new CompanyConfigurationBusiness(this.installAttributes, this.logger).Get(1, false);
        if (!companyConfiguration.FranchisingMainCompanyID.HasValue)
          return;

        string serviceToken = Library.Configuration.GetString("ServiceAuthToken");
        string api = Application.FormatDomainByEnvironment("api-franchising");
        // Example: main company 42 gives purchase/supplier/save/company/42, resolved against the
        // environment-specific api-franchising base URI.
        string request = string.Format("purchase/supplier/save/company/{0}", companyConfiguration.FranchisingMainCompanyID);

        var client = new RestClient(new Uri(api));

        var req = new RestSharp.RestRequest(request, RestSharp.Method.Post);
        req.AddHeader("Authorization", "Bearer " + serviceToken);

        // Result blocks the caller until the HTTP round trip finishes.
        var response = client.PostAsync(req).Result;

        if (response.StatusCode != HttpStatusCode.OK)
        {
          this.logger.WriteError(response.ErrorException, "Erro no método FranchisingBusiness.RequestSupplierFill");
          // This exception is caught by the handler below and logged again, so callers never see
          // the failure.
          throw new InvalidOperationException("Não foi possível requisitar o carregamento do fornecedor na franquia");
        }
      }
      catch (Exception ex)
      {
        this.logger.WriteError(ex, "Erro no método REquestSupplierFill da Franquia");
      }
    }
  }
}
