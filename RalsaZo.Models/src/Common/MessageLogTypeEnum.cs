namespace RalsaZo.Models.Common
{
	/// <summary>
	/// 		
	/// 	MessageLogTypes
	/// 	
	/// 	Error
	/// 	Message
	/// 	
	/// 
	/// </summary>
	public enum MessageLogTypeEnum : int
	{
		/// <summary>
		/// Enum 'Error'
		/// </summary>
		Error = 1,
		/// <summary>
		/// Enum 'Message'
		/// </summary>
		Message = 2,
        /// <summary>
        /// Enum 'ErrorReport'
        /// </summary>
        ErrorReport = 3,
        /// <summary>
        /// Enum 'Event'
        /// </summary>
        Event = 4,
	}
}
