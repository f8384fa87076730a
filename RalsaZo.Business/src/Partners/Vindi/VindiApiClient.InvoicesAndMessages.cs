using System;
using System.Diagnostics;
using System.Reflection;
using System.Web;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Partners.Vindi;
using RalsaZo.Models.Partners.Vindi.ViewModels;
using RalsaZo.Utils;
using RestSharp;

namespace RalsaZo.Business.Partners.Vindi
{
    public partial class VindiApiClient
    {
        /// <summary>
        /// Cobranças por uso oferecem uma discriminação mais avançada de cobrança pelo uso do seu produto ou dos serviços oferecidos. 
        /// Você poderá definir limites de uso, acima da quantidade já incluída nos planos; definir limites opcionais; 
        /// e criar várias outras opções configuráveis. Utilizando essa funcionalidade, você conseguirá cobrar pelo consumo do produto, por exemplo, 
        /// se estiver trabalhando com uma solução SaaS para postagens em redes sociais, você poderá cobrar mensalmente o valor pelo número de postagens 
        /// que os usuários cadastrados publicarem nas suas plataformas de mídia social.
        /// </summary>
        /// <param name="request">Parâmetros</param>
        public UsageResponse UsageCreate(Usage request)
        {
            // The relative URL is resolved against the base address configured on restClient.
            var url = "/v1/usages";

            var restRequest = new RestRequest(url, Method.Post);
            // This string prefixes every log title for this call, so searching by URL and HTTP
            // method finds both the request entry and the outcome entry.
            var methodDescription = string.Format("Vindi -- {0} -- {1}", url, restRequest.Method.ToString());

            // The body is serialized here once and the same string is both sent and logged. The
            // three flags are passed the same way in every create or update call of this class, so
            // keep them aligned if the JSON shape must match across endpoints.
            var json = JsonHelper.Serialize(request, true, false, false);
            restRequest.AddJsonBody(json, "application/json");
            // The request body is logged before sending, so it is on record even if the call later
            // fails or hangs. The logged text is the exact string passed to AddJsonBody.
            logger.WriteEvent($"{methodDescription} -- Request", $"Content: {json}");

            // Timing starts after serialization and logging, so the elapsed milliseconds cover
            // only the HTTP round trip done by Execute.
            var restWatch = Stopwatch.StartNew();
            var response = restClient.Execute<UsageResponse>(restRequest);
            // IsSuccessful is true only when the response completed and the status code is in the
            // 2xx range. Timeouts, transport errors and 4xx/5xx answers all take this branch.
            if (response.IsSuccessful == false)
            {
                var errorRef = Guid.NewGuid().ToString();
                // The same errorRef goes into the title and the detail of one error entry, so the
                // two can be matched in the log. Execute normally reports transport failures
                // through ErrorException instead of throwing, so this may be null when the server
                // did answer with a non-success status.
                logger.WriteError(response.ErrorException, $"{methodDescription} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), restWatch.ElapsedMilliseconds);
                // On failure the caller gets whatever RestSharp managed to deserialize into Data,
                // which may be null. The status code and raw content are only recorded in the log,
                // not returned, so callers have to check the result for null.
                return response.Data;
            }

            // The success entry logs the full response content along with the elapsed time of the
            // call.
            logger.WriteEvent($"{methodDescription} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), restWatch.ElapsedMilliseconds);
            return response.Data;
        }
        
        /// <summary>
        /// Utilize esse recurso para excluir um determinado uso de produto.
        /// </summary>
        /// <param name="usageID">Identificação exclusiva do uso do produto dentro do Vindi. Fazer referência a esse ID só é possível via API.</param>
        public UsageResponse UsageDelete(int usageID)
        {
            // The ID goes into the path as-is, and there is no check before sending. Zero or a
            // negative number is still sent, and the server's answer decides the outcome.
            var url = $"/v1/usages/{usageID.ToString()}";

            var restRequest = new RestRequest(url, Method.Delete);
            var methodDescription = $"Vindi -- {url} -- {restRequest.Method.ToString()}";

            // DELETE carries no body, so no "Request" entry is written. Only the outcome line
            // appears in the log.
            var restWatch = Stopwatch.StartNew();
            var response = restClient.Execute<UsageResponse>(restRequest);
            if (response.IsSuccessful == false)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, $"{methodDescription} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), restWatch.ElapsedMilliseconds);
                return response.Data;
            }

            logger.WriteEvent($"{methodDescription} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), restWatch.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// Esse recurso é a forma mais simples de lançar uma fatura. Lembrando que ele deve ser utilizado em faturas de avulsas. 
        /// Para emitir faturas de assinatura se faz necessário criar uma assinatura, veja mais aqui. 
        /// O campo items da fatura é obrigatório e é através dele que os itens cobrados ou a cobrar são lançados. 
        /// Na criação de uma fatura seus itens são considerados pendentes. Isto acontece porque os itens são cobrados por competência, 
        /// e a liquidação aconteceria apenas na conclusão da fatura, uma vez que, sem ela, ainda não se sabe se o serviço foi executado ou não.
        /// </summary>
        /// <param name="request">Parâmetros</param>
        public InvoiceResponse InvoiceCreate(Invoice request)
        {
            // This posts the serialized request object as the invoice body, following the same
            // pattern as the other create calls.
            var url = "/v1/invoices";

            var restRequest = new RestRequest(url, Method.Post);
            var methodDescription = string.Format("Vindi -- {0} -- {1}", url, restRequest.Method.ToString());

            var json = JsonHelper.Serialize(request, true, false, false);
            restRequest.AddJsonBody(json, "application/json");
            logger.WriteEvent($"{methodDescription} -- Request", $"Content: {json}");

            var restWatch = Stopwatch.StartNew();
            var response = restClient.Execute<InvoiceResponse>(restRequest);
            if (response.IsSuccessful == false)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, $"{methodDescription} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), restWatch.ElapsedMilliseconds);
                return response.Data;
            }

            logger.WriteEvent($"{methodDescription} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), restWatch.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// A API devolve uma lista paginada com as faturas existentes.
        /// </summary>
        /// <param name="request">Parâmetros</param>
        public InvoiceListResponse InvoiceList(InvoiceListRequest request)
        {
            var url = "/v1/invoices";

            var restRequest = new RestRequest(url, Method.Get);
            // A null or empty query adds no parameter, so the server returns its default page of
            // invoices. If request itself is null, reading request.query throws
            // NullReferenceException before any call is made.
            if (!string.IsNullOrEmpty(request.query))
                restRequest.AddQueryParameter("query", request.query);
            var methodDescription = $"Vindi -- {url} -- {restRequest.Method.ToString()}";

            var restWatch = Stopwatch.StartNew();
            var response = restClient.Execute<InvoiceListResponse>(restRequest);
            if (response.IsSuccessful == false)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, $"{methodDescription} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), restWatch.ElapsedMilliseconds);
                return response.Data;
            }

            logger.WriteEvent($"{methodDescription} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), restWatch.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// Esse recurso deleta uma determinada fatura. Casos tenha realizado algum outro lançamento financeiro na fatura, a exclusão dela não será possível.
        /// </summary>
        /// <param name="invoiceID">Identificação exclusiva da fatura dentro do Vindi. Fazer referência a esse ID só é possível via API.</param>
        public InvoiceResponse InvoiceDelete(int invoiceID)
        {
            // The ID is placed unchecked into the path. Whether the invoice can be deleted is
            // decided by the server, and a refusal arrives through the failure branch with only
            // the log holding the reason.
            var url = $"/v1/invoices/{invoiceID.ToString()}";

            var restRequest = new RestRequest(url, Method.Delete);
            var methodDescription = $"Vindi -- {url} -- {restRequest.Method.ToString()}";

            var restWatch = Stopwatch.StartNew();
            var response = restClient.Execute<InvoiceResponse>(restRequest);
            if (response.IsSuccessful == false)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, $"{methodDescription} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), restWatch.ElapsedMilliseconds);
                return response.Data;
            }

            logger.WriteEvent($"{methodDescription} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), restWatch.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// Utilize esse recurso quando alguma fatura tiver o status "new" para alterar os campos descritivos e/ou delimitadores desta fatura. 
        /// Alterar campos presentes na fatura e que influenciam no cálculo do valor dela implica na recalculagem da mesma.
        /// </summary>
        /// <param name="request">Parâmetros</param>
        public InvoiceResponse InvoiceUpdate(Invoice request)
        {
            // The path is built from request.id, so the id must be set on the object before
            // calling. The same object is also serialized as the body.
            var url = $"/v1/invoices/{request.id.ToString()}";

            // PUT sends the whole serialized object, so fields left at their defaults are sent as
            // well, subject to how JsonHelper is configured.
            var restRequest = new RestRequest(url, Method.Put);
            var methodDescription = string.Format("Vindi -- {0} -- {1}", url, restRequest.Method.ToString());

            var json = JsonHelper.Serialize(request, true, false, false);
            restRequest.AddJsonBody(json, "application/json");
            logger.WriteEvent($"{methodDescription} -- Request", $"Content: {json}");

            var restWatch = Stopwatch.StartNew();
            var response = restClient.Execute<InvoiceResponse>(restRequest);
            if (response.IsSuccessful == false)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, $"{methodDescription} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), restWatch.ElapsedMilliseconds);
                return response.Data;
            }

            logger.WriteEvent($"{methodDescription} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), restWatch.ElapsedMilliseconds);
            return response.Data;
        }
        
        /// <summary>
        /// Esse recurso retorna uma determinada fatura a partir do ID dela.
        /// </summary>
        /// <param name="invoiceID">Identificação exclusiva da fatura dentro do Vindi. Fazer referência a esse ID só é possível via API.</param>
        public InvoiceResponse InvoiceGet(int invoiceID)
        {
            // This is a read-only GET with no body. A missing invoice shows up as a non-success
            // status, and Data may then be null.
            var url = $"/v1/invoices/{invoiceID.ToString()}";

            var restRequest = new RestRequest(url, Method.Get);
            var methodDescription = $"Vindi -- {url} -- {restRequest.Method.ToString()}";

            var restWatch = Stopwatch.StartNew();
            var response = restClient.Execute<InvoiceResponse>(restRequest);
            if (response.IsSuccessful == false)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, $"{methodDescription} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), restWatch.ElapsedMilliseconds);
                return response.Data;
            }

            logger.WriteEvent($"{methodDescription} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), restWatch.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// Esse recurso é utilizado para tentar cobrar uma determinada fatura caso ela se enquadre no conjunto de status: "past_due", "review" ou "canceled". 
        /// As demais faturas com status diferentes desses citados não poderão ser utilizadas nesse recurso.
        /// </summary>
        /// <param name="invoiceID">Identificação exclusiva da fatura dentro do Vindi. Fazer referência a esse ID só é possível via API.</param>
        public InvoiceResponse InvoiceRetry(int invoiceID)
        {
            // Retry is a POST with no body, and the invoice ID in the path is the only input.
            var url = $"/v1/invoices/{invoiceID.ToString()}/retry";

            // No JSON body is attached here, unlike the create calls, so nothing beyond the path
            // identifies what to retry.
            var restRequest = new RestRequest(url, Method.Post);
            var methodDescription = $"Vindi -- {url} -- {restRequest.Method.ToString()}";

            var restWatch = Stopwatch.StartNew();
            var response = restClient.Execute<InvoiceResponse>(restRequest);
            if (response.IsSuccessful == false)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, $"{methodDescription} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), restWatch.ElapsedMilliseconds);
                return response.Data;
            }

            logger.WriteEvent($"{methodDescription} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), restWatch.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// O recurso Movimentações é um espelho das alterações de saldo e do ciclo de vida dos itens de fatura que não estão atrelados a nenhuma fatura, 
        /// ainda no ciclo de vida de pendentes e abertos (vide Situações dos Itens). 
        /// Para os itens atrelados a uma fatura, o espelho ficará no recurso Lançamentos (Financial Transactions), documentado adiante. 
        /// Movimentações não podem ser alterados ou deletados, para realizar quaisquer alterações, 
        /// recomendamos abordar o caso pela criação de uma fatura a débito para gerar um novo movimento financeiro.
        /// </summary>
        /// <param name="request">Parâmetros</param>
        public MovementResponse MovementCreate(Movement request)
        {
            // The create calls share one pattern: serialize, log the body, send it, then log the
            // outcome with timing. Only the URL and the response type differ.
            var url = "/v1/movements";

            var restRequest = new RestRequest(url, Method.Post);
            var methodDescription = string.Format("Vindi -- {0} -- {1}", url, restRequest.Method.ToString());

            var json = JsonHelper.Serialize(request, true, false, false);
            restRequest.AddJsonBody(json, "application/json");
            logger.WriteEvent($"{methodDescription} -- Request", $"Content: {json}");

            var restWatch = Stopwatch.StartNew();
            var response = restClient.Execute<MovementResponse>(restRequest);
            if (response.IsSuccessful == false)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, $"{methodDescription} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), restWatch.ElapsedMilliseconds);
                return response.Data;
            }

            logger.WriteEvent($"{methodDescription} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), restWatch.ElapsedMilliseconds);
            return response.Data;
        }
        
        /// <summary>
        /// Utilize esse recurso para enviar uma mensagem de cobrança para o seu cliente.
        /// </summary>
        /// <param name="request">Parâmetros</param>
        public MessageResponse MessageCreate(Message request)
        {
            var url = "/v1/messages";

            var restRequest = new RestRequest(url, Method.Post);
            var methodDescription = string.Format("Vindi -- {0} -- {1}", url, restRequest.Method.ToString());

            var json = JsonHelper.Serialize(request, true, false, false);
            restRequest.AddJsonBody(json, "application/json");
            logger.WriteEvent($"{methodDescription} -- Request", $"Content: {json}");

            var restWatch = Stopwatch.StartNew();
            var response = restClient.Execute<MessageResponse>(restRequest);
            if (response.IsSuccessful == false)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, $"{methodDescription} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), restWatch.ElapsedMilliseconds);
                return response.Data;
            }

            logger.WriteEvent($"{methodDescription} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), restWatch.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// Esse recurso retorna uma lista paginada com as mensagens disparadas para os clientes.
        /// </summary>
        /// <param name="request">Parâmetros</param>
        public MessageListResponse MessageList(MessageListRequest request)
        {
            var url = "/v1/messages";

            var restRequest = new RestRequest(url, Method.Get);
            // This uses the same optional query handling as InvoiceList. Null or empty means no
            // filter, and any other text is URL-encoded.
            if (!string.IsNullOrEmpty(request.query))
                restRequest.AddQueryParameter("query", request.query);
            var methodDescription = $"Vindi -- {url} -- {restRequest.Method.ToString()}";

            var restWatch = Stopwatch.StartNew();
            var response = restClient.Execute<MessageListResponse>(restRequest);
            if (response.IsSuccessful == false)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, $"{methodDescription} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), restWatch.ElapsedMilliseconds);
                return response.Data;
            }

            logger.WriteEvent($"{methodDescription} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), restWatch.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// Esse recurso retorna padrão algumas informações dessa mensagem, como template de e-mail relacionado e a fatura. 
        /// Caso a mensagem contenha os anexos de notas fiscais referente a uma fatura o retorno também deverá contê-los.
        /// </summary>
        /// <param name="messageID">Identificação exclusiva da mensagem dentro do Vindi. Fazer referência a esse ID só é possível via API.</param>
        public MessageResponse MessageGet(int messageID)
        {
            // This GET has no body, and the message ID in the path is the only input.
            var url = $"/v1/messages/{messageID.ToString()}";

            var restRequest = new RestRequest(url, Method.Get);
            var methodDescription = $"Vindi -- {url} -- {restRequest.Method.ToString()}";

            var restWatch = Stopwatch.StartNew();
            var response = restClient.Execute<MessageResponse>(restRequest);
            if (response.IsSuccessful == false)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, $"{methodDescription} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), restWatch.ElapsedMilliseconds);
                return response.Data;
            }

            logger.WriteEvent($"{methodDescription} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), restWatch.ElapsedMilliseconds);
            return response.Data;
        }
        
        /// <summary>
        /// Esse recurso retorna uma lista paginada com os dados dos lotes importados.
        /// </summary>
        /// <param name="request">Parâmetros</param>
        public ExportBatchListResponse ExportBatchList(ExportBatchListRequest request)
        {
            // The list calls share the optional query handling and return the paginated list type
            // as deserialized.
            var url = "/v1/export_batches";

            var restRequest = new RestRequest(url, Method.Get);
            // This uses the same optional query handling as InvoiceList. A null request throws
            // before any network call.
            if (!string.IsNullOrEmpty(request.query))
                restRequest.AddQueryParameter("query", request.query);
            var methodDescription = $"Vindi -- {url} -- {restRequest.Method.ToString()}";

            var restWatch = Stopwatch.StartNew();
            var response = restClient.Execute<ExportBatchListResponse>(restRequest);
            if (response.IsSuccessful == false)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, $"{methodDescription} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), restWatch.ElapsedMilliseconds);
                return response.Data;
            }

            logger.WriteEvent($"{methodDescription} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), restWatch.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// A importação de planilhas é, em si, uma forma rápida e prática de inserção de dados no sistema. Ao se utilizar dela, obteremos diversos benefícios, dentre eles:
        /// - Evitar retrabalhos e ineficiência em tarefas que podem exigir muito tempo
        /// - Reduzir a chance de "falhas humanas" caso o processo tivesse feito manualmente
        /// - Simplificar bases de dados complexas
        /// - Consolidar informações vindas de diversas fontes
        /// - Padronizar dados
        /// </summary>
        /// <param name="request">Parâmetros</param>
        public ExportBatchResponse ExportBatchCreate(ExportBatch request)
        {
            // This POST follows the create pattern, with the batch serialized, logged and sent as
            // JSON.
            var url = "/v1/export_batches";

            var restRequest = new RestRequest(url, Method.Post);
            var methodDescription = string.Format("Vindi -- {0} -- {1}", url, restRequest.Method.ToString());

            var json = JsonHelper.Serialize(request, true, false, false);
            restRequest.AddJsonBody(json, "application/json");
            logger.WriteEvent($"{methodDescription} -- Request", $"Content: {json}");

            var restWatch = Stopwatch.StartNew();
            var response = restClient.Execute<ExportBatchResponse>(restRequest);
            if (response.IsSuccessful == false)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, $"{methodDescription} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), restWatch.ElapsedMilliseconds);
                return response.Data;
            }

            logger.WriteEvent($"{methodDescription} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), restWatch.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// Esse recurso retorna as informações de um determinada importação a partir do ID dela.
        /// </summary>
        /// <param name="exportBatchID">Identificação exclusiva do batch dentro do Vindi. Fazer referência a esse ID só é possível via API.</param>
        public ExportBatchResponse ExportBatchGet(int exportBatchID)
        {
            // The ID is placed unchecked into the path, and the server's response decides whether
            // it exists.
            var url = $"/v1/export_batches/{exportBatchID.ToString()}";

            var restRequest = new RestRequest(url, Method.Get);
            var methodDescription = $"Vindi -- {url} -- {restRequest.Method.ToString()}";

            var restWatch = Stopwatch.StartNew();
            var response = restClient.Execute<ExportBatchResponse>(restRequest);
            if (response.IsSuccessful == false)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, $"{methodDescription} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), restWatch.ElapsedMilliseconds);
                return response.Data;
            }

            logger.WriteEvent($"{methodDescription} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), restWatch.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// Use esse recurso quando o processamento da planilha de dados estiver finalizado para indicar e liberar a conclusão da importação no sistema. 
        /// Esse método só pode ser utilizado quando batch tiver com o status "processing".
        /// </summary>
        /// <param name="exportBatchID">Identificação exclusiva do batch dentro do Vindi. Fazer referência a esse ID só é possível via API.</param>
        public ExportBatchResponse ExportBatchApprove(int exportBatchID)
        {
            // Approve is a POST with no body, and the batch is identified only by the ID in the
            // path.
            var url = $"/v1/export_batches/{exportBatchID.ToString()}/approve";

            var restRequest = new RestRequest(url, Method.Post);
            var methodDescription = $"Vindi -- {url} -- {restRequest.Method.ToString()}";

            var restWatch = Stopwatch.StartNew();
            var response = restClient.Execute<ExportBatchResponse>(restRequest);
            if (response.IsSuccessful == false)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, $"{methodDescription} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), restWatch.ElapsedMilliseconds);
                return response.Data;
            }

            logger.WriteEvent($"{methodDescription} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), restWatch.ElapsedMilliseconds);
            return response.Data;
        }
    }
}
