/*
 * Wraps the Vindi REST endpoints for import batches, issues, notifications and their items, and
 * merchants. Every method follows the same sequence. It builds a resource path and an HTTP verb,
 * adds either a "query" parameter or a JSON body, runs the request through the class's restClient,
 * logs the result through its logger, and returns the deserialized response.Data. The methods
 * share only those two fields, so the calls can be made in any order. None of them throws on an
 * unsuccessful status itself; failures appear only in the log and in what response.Data holds, so
 * callers must check the returned object.
 */
#region Using

using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models;
using RalsaZo.Models.Partners.Vindi;
using RalsaZo.Utils;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Diagnostics;
using System.Reflection;
using RalsaZo.Models.Partners.Vindi.ViewModels;
using System.Web;
using System.Net.Http;

#endregion

namespace RalsaZo.Business.Partners.Vindi
{
  public partial class VindiApiClient
  {

    #region ImportBatches

    /// <summary>
    /// Sends the given ExportBatch as the JSON body of a POST to /v1/import_batches and returns the
    /// body that comes back, read as an ImportBatchResponse.
    /// </summary>
    public ImportBatchResponse ImportBatchCreate(ExportBatch request)
    {
      string resource = $"/v1/import_batches";

      var restRequest = new RestRequest(resource, Method.Post);
      // Builds the log title prefix from the path and the verb enum name, e.g. "Vindi --
      // /v1/import_batches -- Post". The same prefix is reused for the request, success and error
      // entries of this call.
      string requestInfo = $"Vindi -- {resource} -- {restRequest.Method.ToString()}";

      // Converte o Objeto para Json e adiciona no Body do request.
      string jsonContent = JsonHelper.Serialize(request, true, false, false);
      // The body is passed as an already serialized string. This means the options given to
      // JsonHelper.Serialize, not RestSharp's own serializer, decide the JSON that is sent.
      restRequest.AddJsonBody(jsonContent);
      // Logs the outgoing body before sending. Method and elapsed time are null here because no
      // timing has started yet.
      logger.WriteEvent($"{requestInfo} -- Request", $"Content: {jsonContent}", null, null);

      // The stopwatch starts only after serialization and request logging. The elapsed value
      // written below therefore covers just the HTTP round trip and deserialization.
      var elapsedMilliseconds = Stopwatch.StartNew();
      // Runs synchronously and deserializes the response body into ImportBatchResponse. A
      // transport failure also comes back here as a response, with ErrorException set, rather than
      // being thrown from this method.
      var response = restClient.Execute<ImportBatchResponse>(restRequest);

      // IsSuccessful is false both for non-2xx status codes and for requests that never completed.
      // Both cases go to the error log with the raw content.
      if (!response.IsSuccessful)
      {
        // A fresh GUID is placed in both the log title and the message, so one failed call can be
        // matched across log entries and quoted to support staff.
        var errorRef = Guid.NewGuid().ToString();
        logger.WriteError(response.ErrorException, $"{requestInfo} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedMilliseconds.ElapsedMilliseconds);
      }
      else
        logger.WriteEvent($"{requestInfo} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedMilliseconds.ElapsedMilliseconds);

      // Returned whether or not the call succeeded. On failure it may be null or only partly
      // filled, so callers must not assume a populated object.
      return response.Data;
    }

    /// <summary>
    /// Lists import batches with a GET. request must not be null, because its query field is read
    /// before anything is sent.
    /// </summary>
    public ImportBatchListResponse ImportBatchList(ExportBatchListRequest request)
    {
      string resource = $"/v1/import_batches";

      var restRequest = new RestRequest(resource, Method.Get);

      // Adds the query only when it has text. For query "abc" the URL becomes
      // /v1/import_batches?query=abc with the value URL-encoded by RestSharp. A null or empty
      // query sends the plain path.
      if (!string.IsNullOrEmpty(request.query))
        restRequest.AddQueryParameter("query", request.query);

      string requestInfo = $"Vindi -- {resource} -- {restRequest.Method.ToString()}";
      // Timing starts after the request is built, so the logged elapsed time excludes setup.
      var elapsedMilliseconds = Stopwatch.StartNew();
      var response = restClient.Execute<ImportBatchListResponse>(restRequest);

      if (!response.IsSuccessful)
      {
        var errorRef = Guid.NewGuid().ToString();
        logger.WriteError(response.ErrorException, $"{requestInfo} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedMilliseconds.ElapsedMilliseconds);
      }
      else
        logger.WriteEvent($"{requestInfo} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedMilliseconds.ElapsedMilliseconds);

      // May be null or incomplete when the listing failed, as with the other methods here.
      return response.Data;
    }

    /// <summary>
    /// Fetches one import batch by its numeric id, which is formatted into the path; e.g. 42 gives
    /// /v1/import_batches/42.
    /// </summary>
    public ImportBatchResponse ImportBatchGet(int exportBatchID)
    {
      string resource = $"/v1/import_batches/{exportBatchID.ToString()}";

      var restRequest = new RestRequest(resource, Method.Get);

      string requestInfo = $"Vindi -- {resource} -- {restRequest.Method.ToString()}";
      var elapsedMilliseconds = Stopwatch.StartNew();
      // No body is sent on a GET, so no request-content log entry is written before the call.
      var response = restClient.Execute<ImportBatchResponse>(restRequest);

      if (!response.IsSuccessful)
      {
        var errorRef = Guid.NewGuid().ToString();
        logger.WriteError(response.ErrorException, $"{requestInfo} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedMilliseconds.ElapsedMilliseconds);
      }
      else
        logger.WriteEvent($"{requestInfo} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedMilliseconds.ElapsedMilliseconds);

      return response.Data;
    }

    #endregion

    #region Issues

    /// <summary>
    /// Lists issues with a GET on /v1/issues, adding the "query" parameter only when request.query
    /// has text. A null request fails before any HTTP call.
    /// </summary>
    public IssueListResponse IssueList(IssueListRequest request)
    {
      string resource = $"/v1/issues";

      var restRequest = new RestRequest(resource, Method.Get);

      if (!string.IsNullOrEmpty(request.query))
        restRequest.AddQueryParameter("query", request.query);

      string requestInfo = $"Vindi -- {resource} -- {restRequest.Method.ToString()}";
      var elapsedMilliseconds = Stopwatch.StartNew();
      // Deserializes into IssueListResponse. The success entry also logs the full raw content,
      // which can be large for long listings.
      var response = restClient.Execute<IssueListResponse>(restRequest);

      if (!response.IsSuccessful)
      {
        var errorRef = Guid.NewGuid().ToString();
        logger.WriteError(response.ErrorException, $"{requestInfo} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedMilliseconds.ElapsedMilliseconds);
      }
      else
        logger.WriteEvent($"{requestInfo} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedMilliseconds.ElapsedMilliseconds);

      // The caller gets the deserialized list, or whatever RestSharp produced on failure.
      return response.Data;
    }

    /// <summary>
    /// Updates an issue with a PUT. The target path comes from request.id, so the id inside the
    /// object decides which issue is changed. The whole object is also serialized as the body.
    /// </summary>
    public IssueResponse IssueUpdate(Issue request)
    {
      // Reads request.id before anything else, so a null request throws here. For id 15 the path
      // is /v1/issues/15.
      string resource = $"/v1/issues/{request.id.ToString()}";

      var restRequest = new RestRequest(resource, Method.Put);
      string requestInfo = $"Vindi -- {resource} -- {restRequest.Method.ToString()}";

      // Converte o Objeto para Json e adiciona no Body do request.
      string jsonContent = JsonHelper.Serialize(request, true, false, false);
      restRequest.AddJsonBody(jsonContent);
      logger.WriteEvent($"{requestInfo} -- Request", $"Content: {jsonContent}", null, null);

      var elapsedMilliseconds = Stopwatch.StartNew();
      var response = restClient.Execute<IssueResponse>(restRequest);

      if (!response.IsSuccessful)
      {
        var errorRef = Guid.NewGuid().ToString();
        logger.WriteError(response.ErrorException, $"{requestInfo} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedMilliseconds.ElapsedMilliseconds);
      }
      else
        logger.WriteEvent($"{requestInfo} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedMilliseconds.ElapsedMilliseconds);

      // Holds the issue as returned by the server after the update, or a null or incomplete result
      // on failure.
      return response.Data;
    }

    /// <summary>
    /// Fetches a single issue by id, e.g. 15 gives GET /v1/issues/15.
    /// </summary>
    public IssueResponse IssueGet(int issueID)
    {
      string resource = $"/v1/issues/{issueID.ToString()}";

      var restRequest = new RestRequest(resource, Method.Get);

      string requestInfo = $"Vindi -- {resource} -- {restRequest.Method.ToString()}";
      var elapsedMilliseconds = Stopwatch.StartNew();
      // Any failure is only logged; the method still returns normally below.
      var response = restClient.Execute<IssueResponse>(restRequest);

      if (!response.IsSuccessful)
      {
        var errorRef = Guid.NewGuid().ToString();
        logger.WriteError(response.ErrorException, $"{requestInfo} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedMilliseconds.ElapsedMilliseconds);
      }
      else
        logger.WriteEvent($"{requestInfo} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedMilliseconds.ElapsedMilliseconds);

      // Returned without any check for null or failure.
      return response.Data;
    }

    #endregion

    #region Notifications

    /// <summary>
    /// Creates a notification by POSTing the serialized Notification to /v1/notifications. The body
    /// is logged before sending, as in the other write calls.
    /// </summary>
    public NotificationResponse NotificationCreate(Notification request)
    {
      string resource = $"/v1/notifications";

      var restRequest = new RestRequest(resource, Method.Post);
      string requestInfo = $"Vindi -- {resource} -- {restRequest.Method.ToString()}";

      // Converte o Objeto para Json e adiciona no Body do request.
      string jsonContent = JsonHelper.Serialize(request, true, false, false);
      // Sent as a ready-made JSON string, so RestSharp does not re-serialize it.
      restRequest.AddJsonBody(jsonContent);
      logger.WriteEvent($"{requestInfo} -- Request", $"Content: {jsonContent}", null, null);

      var elapsedMilliseconds = Stopwatch.StartNew();
      // Deserializes into NotificationResponse; the timing covers only this call.
      var response = restClient.Execute<NotificationResponse>(restRequest);

      if (!response.IsSuccessful)
      {
        var errorRef = Guid.NewGuid().ToString();
        logger.WriteError(response.ErrorException, $"{requestInfo} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedMilliseconds.ElapsedMilliseconds);
      }
      else
        logger.WriteEvent($"{requestInfo} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedMilliseconds.ElapsedMilliseconds);

      // Holds the created notification as the server returns it, or a null or incomplete result on
      // failure.
      return response.Data;
    }

    /// <summary>
    /// Lists notifications; the "query" parameter is added only for a non-empty request.query. A
    /// null request throws before sending.
    /// </summary>
    public NotificationListResponse NotificationList(NotificationListRequest request)
    {
      string resource = $"/v1/notifications";

      var restRequest = new RestRequest(resource, Method.Get);

      if (!string.IsNullOrEmpty(request.query))
        restRequest.AddQueryParameter("query", request.query);

      string requestInfo = $"Vindi -- {resource} -- {restRequest.Method.ToString()}";
      var elapsedMilliseconds = Stopwatch.StartNew();
      // Deserializes into NotificationListResponse.
      var response = restClient.Execute<NotificationListResponse>(restRequest);

      if (!response.IsSuccessful)
      {
        var errorRef = Guid.NewGuid().ToString();
        logger.WriteError(response.ErrorException, $"{requestInfo} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedMilliseconds.ElapsedMilliseconds);
      }
      else
        logger.WriteEvent($"{requestInfo} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedMilliseconds.ElapsedMilliseconds);

      // Returned whatever the outcome; failures are visible only through the log and this value.
      return response.Data;
    }

    /// <summary>
    /// Updates a notification with a PUT. The path is built from request.id, e.g. id 7 gives
    /// /v1/notifications/7. The full object goes in the body.
    /// </summary>
    public NotificationResponse NotificationUpdate(Notification request)
    {
      string resource = $"/v1/notifications/{request.id.ToString()}";

      var restRequest = new RestRequest(resource, Method.Put);
      string requestInfo = $"Vindi -- {resource} -- {restRequest.Method.ToString()}";

      // Converte o Objeto para Json e adiciona no Body do request.
      string jsonContent = JsonHelper.Serialize(request, true, false, false);
      restRequest.AddJsonBody(jsonContent);
      logger.WriteEvent($"{requestInfo} -- Request", $"Content: {jsonContent}", null, null);

      var elapsedMilliseconds = Stopwatch.StartNew();
      // Timing starts after serialization and request logging.
      var response = restClient.Execute<NotificationResponse>(restRequest);

      if (!response.IsSuccessful)
      {
        var errorRef = Guid.NewGuid().ToString();
        logger.WriteError(response.ErrorException, $"{requestInfo} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedMilliseconds.ElapsedMilliseconds);
      }
      else
        logger.WriteEvent($"{requestInfo} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedMilliseconds.ElapsedMilliseconds);

      // Holds the server's version of the notification after the update, or a null or incomplete
      // result on failure.
      return response.Data;
    }

    /// <summary>
    /// Deletes a notification by id with a DELETE and no body. Any returned content is read as a
    /// NotificationResponse.
    /// </summary>
    public NotificationResponse NotificationDelete(int notificationID)
    {
      string resource = $"/v1/notifications/{notificationID.ToString()}";

      var restRequest = new RestRequest(resource, Method.Delete);

      string requestInfo = $"Vindi -- {resource} -- {restRequest.Method.ToString()}";
      var elapsedMilliseconds = Stopwatch.StartNew();
      // Deserializes whatever body the delete returns. An empty body leaves Data without content
      // even on success.
      var response = restClient.Execute<NotificationResponse>(restRequest);

      if (!response.IsSuccessful)
      {
        var errorRef = Guid.NewGuid().ToString();
        logger.WriteError(response.ErrorException, $"{requestInfo} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedMilliseconds.ElapsedMilliseconds);
      }
      else
        logger.WriteEvent($"{requestInfo} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedMilliseconds.ElapsedMilliseconds);

      // Callers cannot rely on a populated object here to confirm the delete. The log entry for
      // this call shows the status code.
      return response.Data;
    }

    /// <summary>
    /// Fetches one notification by id, e.g. 7 gives GET /v1/notifications/7.
    /// </summary>
    public NotificationResponse NotificationGet(int notificationID)
    {
      string resource = $"/v1/notifications/{notificationID.ToString()}";

      var restRequest = new RestRequest(resource, Method.Get);

      string requestInfo = $"Vindi -- {resource} -- {restRequest.Method.ToString()}";
      var elapsedMilliseconds = Stopwatch.StartNew();
      // Deserializes into NotificationResponse; no request body is logged for a GET.
      var response = restClient.Execute<NotificationResponse>(restRequest);

      if (!response.IsSuccessful)
      {
        var errorRef = Guid.NewGuid().ToString();
        logger.WriteError(response.ErrorException, $"{requestInfo} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedMilliseconds.ElapsedMilliseconds);
      }
      else
        logger.WriteEvent($"{requestInfo} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedMilliseconds.ElapsedMilliseconds);

      // Returned without validation, like every other method in this class.
      return response.Data;
    }

    /// <summary>
    /// Adds an item under an existing notification. The parent id comes from the notificationID
    /// argument, not from the item, and the item is POSTed as the body.
    /// </summary>
    public NotificationItemResponse NotificationItemCreate(int notificationID, NotificationItem request)
    {
      // For notificationID 7 the path is /v1/notifications/7/notification_items.
      string resource = $"/v1/notifications/{notificationID.ToString()}/notification_items";

      var restRequest = new RestRequest(resource, Method.Post);
      string requestInfo = $"Vindi -- {resource} -- {restRequest.Method.ToString()}";

      // Converte o Objeto para Json e adiciona no Body do request.
      string jsonContent = JsonHelper.Serialize(request, true, false, false);
      // The item object alone forms the body; the parent link comes only from the path.
      restRequest.AddJsonBody(jsonContent);
      logger.WriteEvent($"{requestInfo} -- Request", $"Content: {jsonContent}", null, null);

      var elapsedMilliseconds = Stopwatch.StartNew();
      // Deserializes into NotificationItemResponse.
      var response = restClient.Execute<NotificationItemResponse>(restRequest);

      if (!response.IsSuccessful)
      {
        var errorRef = Guid.NewGuid().ToString();
        logger.WriteError(response.ErrorException, $"{requestInfo} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedMilliseconds.ElapsedMilliseconds);
      }
      else
        logger.WriteEvent($"{requestInfo} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedMilliseconds.ElapsedMilliseconds);

      // Holds the created item or a null or incomplete result on failure.
      return response.Data;
    }

    /// <summary>
    /// Lists the items of one notification with a GET on the nested path, e.g. 7 gives
    /// /v1/notifications/7/notification_items.
    /// </summary>
    public NotificationItemListResponse NotificationItemList(int notificationID, NotificationItemListRequest request)
    {
      string resource = $"/v1/notifications/{notificationID.ToString()}/notification_items";

      var restRequest = new RestRequest(resource, Method.Get);

      string requestInfo = $"Vindi -- {resource} -- {restRequest.Method.ToString()}";
      var elapsedMilliseconds = Stopwatch.StartNew();
      // Deserializes into NotificationItemListResponse.
      var response = restClient.Execute<NotificationItemListResponse>(restRequest);

      if (!response.IsSuccessful)
      {
        var errorRef = Guid.NewGuid().ToString();
        logger.WriteError(response.ErrorException, $"{requestInfo} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedMilliseconds.ElapsedMilliseconds);
      }
      else
        logger.WriteEvent($"{requestInfo} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedMilliseconds.ElapsedMilliseconds);

      // Returned as is, whatever the status of the call.
      return response.Data;
    }

    /// <summary>
    /// Deletes one item from a notification. Both ids go into the path, e.g. 7 and 3 give DELETE
    /// /v1/notifications/7/notification_items/3.
    /// </summary>
    public NotificationItemResponse NotificationItemDelete(int notificationID, int notificationItemID)
    {
      string resource = $"/v1/notifications/{notificationID.ToString()}/notification_items/{notificationItemID.ToString()}";

      var restRequest = new RestRequest(resource, Method.Delete);

      string requestInfo = $"Vindi -- {resource} -- {restRequest.Method.ToString()}";
      var elapsedMilliseconds = Stopwatch.StartNew();
      // Any returned body is read as a NotificationItemResponse. An empty body leaves Data without
      // content.
      var response = restClient.Execute<NotificationItemResponse>(restRequest);

      if (!response.IsSuccessful)
      {
        var errorRef = Guid.NewGuid().ToString();
        logger.WriteError(response.ErrorException, $"{requestInfo} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedMilliseconds.ElapsedMilliseconds);
      }
      else
        logger.WriteEvent($"{requestInfo} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedMilliseconds.ElapsedMilliseconds);

      // Check the logged status code rather than this value to know whether the delete took
      // effect.
      return response.Data;
    }

    #endregion

    #region Merchants

    /// <summary>
    /// Lists merchants with a GET on /v1/merchants, adding "query" only when request.query has
    /// text. A null request throws before sending.
    /// </summary>
    public MerchantListResponse MerchantList(MerchantListRequest request)
    {
      string resource = $"/v1/merchants";

      var restRequest = new RestRequest(resource, Method.Get);

      if (!string.IsNullOrEmpty(request.query))
        restRequest.AddQueryParameter("query", request.query);

      string requestInfo = $"Vindi -- {resource} -- {restRequest.Method.ToString()}";
      var elapsedMilliseconds = Stopwatch.StartNew();
      // Deserializes into MerchantListResponse.
      var response = restClient.Execute<MerchantListResponse>(restRequest);

      if (!response.IsSuccessful)
      {
        var errorRef = Guid.NewGuid().ToString();
        logger.WriteError(response.ErrorException, $"{requestInfo} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedMilliseconds.ElapsedMilliseconds);
      }
      else
        logger.WriteEvent($"{requestInfo} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedMilliseconds.ElapsedMilliseconds);

      // Returned without checks, like the other list calls.
      return response.Data;
    }

    /// <summary>
    /// Fetches one merchant by id, e.g. 5 gives GET /v1/merchants/5.
    /// </summary>
    public MerchantResponse MerchantGet(int merchantID)
    {
      string resource = $"/v1/merchants/{merchantID.ToString()}";

      var restRequest = new RestRequest(resource, Method.Get);

      string requestInfo = $"Vindi -- {resource} -- {restRequest.Method.ToString()}";
      var elapsedMilliseconds = Stopwatch.StartNew();
      // Deserializes into MerchantResponse; the timing covers only this call.
      var response = restClient.Execute<MerchantResponse>(restRequest);

      if (!response.IsSuccessful)
      {
        var errorRef = Guid.NewGuid().ToString();
        logger.WriteError(response.ErrorException, $"{requestInfo} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedMilliseconds.ElapsedMilliseconds);
      }
      else
        logger.WriteEvent($"{requestInfo} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedMilliseconds.ElapsedMilliseconds);

      // May be null or incomplete on failure; the matching log entry carries the status code and
      // raw content.
      return response.Data;
    }

    #endregion

  }
}
