namespace RalsaZo.Models.Partners.Asaas
{
    /// <summary>
    /// An Asaas answer: the data asked for, or the errors of AsaasBaseModel.
    /// </summary>
    public class AsaasBaseMessage<T> : AsaasBaseModel
    {
        public System.Collections.Generic.List<T> Data { get; set; }
    }
}
