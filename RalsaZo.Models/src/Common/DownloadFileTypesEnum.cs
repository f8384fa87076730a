namespace RalsaZo.Models.Common
{
    /// <summary>
    /// 		
    /// 	DownloadFileTypesEnum
    /// 	
    /// 	Xls, PDF, CSV
    /// 	
    /// </summary>
    public enum DownloadFileTypesEnum
    {
        /// <summary>
        /// Implicit values from 0, so inserting a member shifts every later value.
        /// </summary>
        Xls,
        Pdf,
        Csv,
        Doc,
        Zip,

        Xlsx,
        Txt
    }
}
