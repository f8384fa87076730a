/*
 * Holds one named property together with its value already serialized to a string; both can be
 * reassigned after construction.
 */
namespace RalsaZo.Utils
{
	public class IndividualProperty
	{
		public IndividualProperty(string name, string valueSerialized)
		{
			Name = name;
			ValueSerialized = valueSerialized;
		}

		public string Name { get; set; }

		public string ValueSerialized { get; set; }
	}
}
