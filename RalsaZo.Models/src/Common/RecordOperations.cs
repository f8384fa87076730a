namespace RalsaZo.Models.Common
{
	/// <summary>
	/// 		
	/// 	RecordOperations
	/// 	None = 0
	/// 	Insert = 1
	/// 	Update = 2
	/// 	Delete = 3
	/// 	
	/// </summary>
	public enum RecordOperations
	{
		/// <summary>
		/// None is 0 and therefore the default of an unset field.
		/// </summary>
		None = 0,
		Insert = 1,
		Update = 2,
		Delete = 3,
		NoChange = 4
	}
}
