/*
 * Holds a marker string as a const. The compiler copies a const's value into calling assemblies,
 * so changing it requires rebuilding them.
 */
namespace RalsaZo.InvoiceIssuer.Models.ViewModel
{
	public static class SoapResponseMarkers
	{
		public const string InvalidHandShake = "InvalidHandShake";
	}
}
