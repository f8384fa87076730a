using RalsaZo.Models.Common;
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Tokeen
{
    [IgnoreAngularGenerator]
    public class AuthResponse
    {
        /// <summary>
        /// Token que representará a autenticação da empresa
        /// </summary>
        public string accessToken { get; set; }

        /// <summary>
        /// Tipo de token recebido, pode ser ignorado. Esperrado “Grant”
        /// </summary>
        public string tokenType { get; set; }

        /// <summary>
        /// Data de expiração do Token. O token recebido precisa ser salvo através deste valor, para que o mesmo possa ser atualizado
        /// </summary>
        public DateTime expiresIn { get; set; }

        /// <summary>
        /// Not among the documented fields; records when the token was obtained.
        /// </summary>
        public DateTime createdIn { get; set; }

        public AuthResponse() { }
    }

    [IgnoreAngularGenerator]
    public class CompanyPostResponse
    {
        /// <summary>
        /// Código externo.
        /// Preenchido no body.
        /// </summary>
        public string codigoExterno { get; set; }

        /// <summary>
        /// Número do protocolo da requisição. Pode ser utilizado em uma consulta posterior para verificar o status da requisição.
        /// Preenchido no header.
        /// </summary>
        public string protocolo { get; set; }

        /// <summary>
        /// Data em que a requisição foi recebida e processada pela Tokeen.
        /// Preenchido no header.
        /// </summary>
        public DateTime dataHoraProcessamento { get; set; }
    }

    [IgnoreAngularGenerator]
    public class UserPostResponse
    {
        /// <summary>
        /// Código externo.
        /// Preenchido no body.
        /// </summary>
        public string codigoExterno { get; set; }

        /// <summary>
        /// Número do protocolo da requisição. Pode ser utilizado em uma consulta posterior para verificar o status da requisição.
        /// Preenchido no header.
        /// </summary>
        public string protocolo { get; set; }

        /// <summary>
        /// Data em que a requisição foi recebida e processada pela Tokeen.
        /// Preenchido no header.
        /// </summary>
        public DateTime dataHoraProcessamento { get; set; }
    }

    [IgnoreAngularGenerator]
    public class ObligationPostAPIResponse
    {
        public string codigoExterno { get; set; }
        public string protocolo { get; set; }
        public DateTime dataHoraProcessamento { get; set; }
    }

    /// <summary>
    /// Keeps the raw request and response JSON beside the parsed result so both can be logged or
    /// inspected.
    /// </summary>
    [IgnoreAngularGenerator]
    public class TokeenServiceResponse<T>
    {
        public T Response { get; set; }
        public string JsonRequest { get; set; }
        public string JsonResponse { get; set; }

        public TokeenServiceResponse(T response, string jsonRequest, string jsonResponse)
        {
            Response = response;
            JsonRequest = jsonRequest;
            JsonResponse = jsonResponse;
        }
    }

    /// <summary>
    /// Error body from the partner; erros may list several codes for one protocol.
    /// </summary>
    [IgnoreAngularGenerator]
    public class TokeenApiErrorResponse
    {
        public string empresa_id { get; set; }
        public string protocolo { get; set; }
        public DateTime dataHoraProcessamento { get; set; }
        public List<TokeenApiErrorDetail> erros { get; set; }
    }

    [IgnoreAngularGenerator]
    public class TokeenApiErrorDetail
    {
        public string codigo { get; set; }
        public string erro { get; set; }
    }
}
