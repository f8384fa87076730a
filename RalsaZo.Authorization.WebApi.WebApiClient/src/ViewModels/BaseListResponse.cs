/*
 * Adds a typed Items list to the shared Message and Success response fields.
 */
using System.Collections.Generic;

namespace RalsaZo.Authorization.WebApi.WebApiClient.ViewModels
{
	public class BaseListResponse<T> : BaseResponse
	{
		public List<T> Items { get; set; }
	}
}
