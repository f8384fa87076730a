using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace RalsaZo.Business.Fiscal
{
    public partial class InvoiceBusiness
    {
		#region getters

		//getter which return a element by passed name
		private Func<IEnumerable<XElement>, string, string> getString = (elements, name) =>
		{
			// Matches on local name only, ignoring namespace, and takes the first match.
			if (elements.FirstOrDefault(x => x.Name.LocalName == name) == null)
			{
				return "";
			}
			else
			{
				return elements.FirstOrDefault(x => x.Name.LocalName == name).Value;
			}
		};

		//getter which return a date time by passed name
		private Func<IEnumerable<XElement>, string, DateTime> getDateTime = (elements, name) =>
		{
			// Missing or empty text both fall back to today's date; unparseable text still throws.
			if (elements.FirstOrDefault(x => x.Name.LocalName == name) == null
				|| String.IsNullOrEmpty(elements.FirstOrDefault(x => x.Name.LocalName == name).Value))
			{
				return DateTime.Today;
			}
			else
			{
				return Convert.ToDateTime(elements.FirstOrDefault(x => x.Name.LocalName == name).Value);
			}
		};

		//getter which return a int by passed name
		private Func<IEnumerable<XElement>, string, int> getInt = (elements, name) =>
		{

			if (elements.FirstOrDefault(x => x.Name.LocalName == name) == null)
			{
				return 0;
			}
			else
			{
				// An element present but empty or non-numeric throws here; only a missing element
				// yields zero.
				return Convert.ToInt32(elements.FirstOrDefault(x => x.Name.LocalName == name).Value);
			}
		};

		//getter which return a double by passed name
		private Func<IEnumerable<XElement>, string, double> getDouble = (elements, name) =>
		{
			if (elements.FirstOrDefault(x => x.Name.LocalName == name) == null)
			{
				return 0;
			}
			else
			{
				// Any comma is swapped for a dot before parsing with the invariant culture, so
				// "12.50" and "12,50" both read as 12.5 whatever the machine's culture.
				return Convert.ToDouble(elements.FirstOrDefault(x => x.Name.LocalName == name).Value.Replace(',', '.'), CultureInfo.InvariantCulture);
			}
		};
		#endregion
	}
}
