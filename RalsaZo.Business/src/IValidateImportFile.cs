using RalsaZo.DataAccess;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Extensions;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.General;
using NPOI.SS.UserModel;
using System;
using System.IO;
using Type = System.Type;

namespace RalsaZo.Business
{
	/// <summary>
	/// Contract for checking a spreadsheet stream and then importing the validated result.
	/// </summary>
	public interface IValidateImportFile
	{
		/// <summary>
		/// validadDate and ignoreForBrabedor default to true and false when callers omit them.
		/// </summary>
		ImportTableValidate ValidateImportFile(Stream stream, bool checkInDatabase, bool isStreamFromS3, bool validadDate = true, bool ignoreForBrabedor = false);
		string ImportXls(ImportTableValidate importValidate);
	}
}
