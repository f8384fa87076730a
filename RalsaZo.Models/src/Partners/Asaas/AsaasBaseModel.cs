/*
 * Error state shared by subclasses: a HasError flag and a list of errors.
 */
using System.Collections.Generic;
namespace RalsaZo.Models.Partners.Asaas
{
    public class AsaasBaseModel
    {
        public bool HasError { get; set; }
        public List<AsaasError> Errors { get; set; }
    }
}
