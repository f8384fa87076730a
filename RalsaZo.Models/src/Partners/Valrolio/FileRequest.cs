/*
 * A request body whose only property is the string arquivo.
 */
namespace RalsaZo.Models.Partners.Valrolio
{
	public class FileRequest
	{
		public string arquivo { get; set; }
	}
}
