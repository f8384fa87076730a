/*
 * Holds a numeric status code, its description and a DateTime for that status.
 */
using System;


namespace RalsaZo.Models.Carrier.TotalExpress
{
	[Common.IgnoreAngularGenerator]
	public class StatusTotal
	{
		public int CodStatus { get; set; }
		public string DescStatus { get; set; }
		public DateTime DataStatus { get; set; }
	}

}
