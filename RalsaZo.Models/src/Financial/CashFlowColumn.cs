/*
 * Plain cash-flow column data: a [Key]-marked id, a date and two caption strings.
 */
using System.ComponentModel.DataAnnotations;

namespace RalsaZo.Models.Financial
{
	public class CashFlowColumn
	{
		[Key]
		public int CashFlowColumnID { get; set; }
		public System.DateTime Date { get; set; }
		public string Title { get; set; }
		public string Subtitle { get; set; }
	}
}
