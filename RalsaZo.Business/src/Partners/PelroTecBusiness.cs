/*
 * Thin layer over PelroTecDataAccess for stored credentials, plus an import that pulls credentials
 * from an external HTTP API. Each method creates a new data-access object from the install
 * attributes and logger. DoCredentialInsert fetches a JSON list with basic authentication, maps
 * each entry to a Credential, optionally with product items, and hands the whole list to Insert in
 * one call.
 */
using RalsaZo.DataAccess.Partners;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.PelroTec;
using RalsaZo.Utils;
using RestSharp;
using RestSharp.Authenticators;
using System;
using System.Collections.Generic;


namespace RalsaZo.Business.Partners
{
    public class PelroTecBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public PelroTecBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }
        public List<Credential> Get()
        {
            return new PelroTecDataAccess(installAttributes, logger).Get();
        }
        public Credential GetByCredential(string credentialID, string orderID = null)
        {
            return new PelroTecDataAccess(installAttributes, logger).GetByCredential(credentialID, orderID);
        }
        public void Insert(List<Credential> credentialList)
        {
            new PelroTecDataAccess(installAttributes, logger).Insert(credentialList);
        }
        public void MarkAsDelivered(Credential credential)
        {
            new PelroTecDataAccess(installAttributes, logger).MarkAsDelivered(credential);
        }

        /// <summary>
        /// The same URL serves as the client base and the request resource. The response body is
        /// deserialized without checking the status.
        /// </summary>
        public void DoCredentialInsert(string apiUser, string apiPassword, string apiUrl, CredentialTypeEnum credentialType, bool insertProduct)
        {
            var request = new RestRequest(apiUrl, Method.Get);
            var client = new RestClient(new RestClientOptions(apiUrl) { Authenticator = new HttpBasicAuthenticator(apiUser, apiPassword) });
            var response = client.Execute(request);
            List<LorlatixApiCredential> apiCredentialsList = JsonHelper.Deserialize<List<LorlatixApiCredential>>(response.Content);

            List<Credential> creditials = new List<Credential>();

            for (int i = 0; i < apiCredentialsList.Count; i++)
            {
                // CredentialId tries token, then cpf, then document. For example, an entry with an
                // empty token and cpf "123" gets id "123". ClientDocument uses cpf, or else
                // document. A missing order date becomes the current time.
                Credential credential = new Credential()
                {
                    CredentialId = string.IsNullOrEmpty(apiCredentialsList[i].token) ? (string.IsNullOrEmpty(apiCredentialsList[i].cpf) ? apiCredentialsList[i].document : apiCredentialsList[i].cpf) : apiCredentialsList[i].token,
                    Name = apiCredentialsList[i].fullName,
                    Email = apiCredentialsList[i].email,
                    ClientDocument = string.IsNullOrEmpty(apiCredentialsList[i].cpf) ? apiCredentialsList[i].document : apiCredentialsList[i].cpf,
                    OrderID = apiCredentialsList[i].orderId.HasValue ? apiCredentialsList[i].orderId : null,
                    OrderDate = apiCredentialsList[i].orderDate.HasValue ? apiCredentialsList[i].orderDate.Value : DateTime.Now,
                    CredentialType = credentialType
                };

                // Items copy the credential's id and order so they can be linked to it when
                // stored. A null products list yields no items.
                if (insertProduct)
                {
                    List<LorlatixApiCredentialProducts> products = apiCredentialsList[i].products ?? new List<LorlatixApiCredentialProducts>();
                    // With insertProduct on, Items is an empty list even when there are no
                    // products; with it off, Items keeps the Credential default.
                    credential.Items = new List<CredentialItems>();
                    foreach (var prod in products)
                    {
                        CredentialItems credentialItems = new CredentialItems()
                        {
                            CredentialID = credential.CredentialId,
                            OrderID = credential.OrderID,
                            ItemName = prod.productName,
                            Quantity = prod.quantity
                        };
                        credential.Items.Add(credentialItems);
                    }
                }
                creditials.Add(credential);
            }
            // All credentials go to the data layer in one call after the loop; an empty API list
            // passes an empty list.
            Insert(creditials);



        }

    }
}
