/*
 * Service catalog operations: CRUD, spreadsheet export, XLS import validation, e-commerce (B2C)
 * queueing and a printable HTML sheet. Each public method builds a new ServiceDataAccess or helper
 * business object from the stored installAttributes and logger, so calls share no state beyond
 * those two. ValidateXls reuses Export to turn rejected rows into a downloadable error workbook.
 * GetPrintableService goes through GetServicePrintable, which loads the record via Get and formats
 * its fields as strings for the HTML template.
 */
using RalsaZo.Business.B2cIntegration;
using RalsaZo.Business.Configuration;
using RalsaZo.DataAccess.Catalog;
using RalsaZo.Models.B2cIntegration;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.General;
using RalsaZo.Utils;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using RalsaZo.Erp.Interfaces.Logging;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;

namespace RalsaZo.Business.Catalog
{
	public class ServiceBusiness
	{
		/// <summary>
		/// Install context handed to every data-access and business object this class creates; the
		/// class keeps no other state.
		/// </summary>
		private readonly InstallAttributes installAttributes;
		private readonly ILogger logger;
		public ServiceBusiness(InstallAttributes installAttributes, ILogger logger)
		{
			this.installAttributes = installAttributes;
			this.logger = logger;
		}

		#region CRUD
		public Service Get(int serviceID)
		{
			return new ServiceDataAccess(installAttributes, this.logger).Get(serviceID);
		}

		public List<Service> List()
		{
			return new ServiceDataAccess(installAttributes, this.logger).List(null);
		}

		/// <summary>
		/// Page defaults to 1 and size to 20; a null searchTerm or active is passed on unchanged to
		/// the data access.
		/// </summary>
		public PagedList<Service> GetPagedList(int page = 1, int pageSize = 20, string searchTerm = null, bool? active = null)
		{
			return new ServiceDataAccess(installAttributes, this.logger).GetPagedList(page, pageSize, searchTerm, active);
		}

		public Service Save(Service service)
		{
			// A ServiceID of 0 marks a service not yet stored, so it is inserted; any other ID is
			// treated as an existing record and updated.
			if (service.ServiceID == 0)
			{
				new ServiceDataAccess(installAttributes, this.logger).Insert(service);
			}
			else
			{
				new ServiceDataAccess(installAttributes, this.logger).Update(service);
			}

			// The result is read back by service.ServiceID as it stands after the insert or
			// update, so the caller gets the stored row rather than the object it passed in.
			return new ServiceDataAccess(installAttributes, this.logger).Get(service.ServiceID);
		}

		public void Delete(int serviceID)
		{
			new ServiceDataAccess(installAttributes, this.logger).Delete(serviceID);
		}

		public List<ServiceXls> GetExportData(string searchTerm, bool? active)
		{
			return new ServiceDataAccess(installAttributes, logger).ExportData(searchTerm, active);
		}

		/// <summary>
		/// Builds a one-sheet workbook with a styled header row followed by one row per item, pads
		/// it with blank rows and returns the serialized file bytes. showErrors adds an error
		/// column, which ValidateXls uses to return rejected import rows.
		/// </summary>
		public byte[] Export(DownloadFileInfo downloadFileInfo, List<ServiceXls> list, IList<Permission> permissions, bool showErrors = false)
		{
			// Legacy .xls is the default; only an Xlsx file type switches to the OpenXML workbook.
			IWorkbook wb = new HSSFWorkbook();
			if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
			{
				wb = new XSSFWorkbook();
			}

			ISheet sheet1 = wb.CreateSheet("Plan 1");

			PermissionConfigurationBusiness pc = new PermissionConfigurationBusiness(installAttributes, logger);
			// Looked up once before the loop and applied to every row's cost cell.
			Permission permissionCost = pc.GetPermissionValue(permissions, RalsaZo.Models.Security.EnumPermissions.CatalogServicesCost);

			int rowIndex = 0;
			IRow row = sheet1.CreateRow(rowIndex);

			IFont fontHeader = wb.CreateFont();
			fontHeader.FontHeightInPoints = 12;
			fontHeader.FontName = "Arial";
			fontHeader.IsBold = true;

			ICellStyle styleHeader = wb.CreateCellStyle();
			styleHeader.FillForegroundColor = HSSFColor.Grey25Percent.Index;
			styleHeader.FillPattern = FillPattern.SolidForeground;
			styleHeader.Alignment = HorizontalAlignment.Center;
			styleHeader.SetFont(fontHeader);

			List<ExportColumnInfo> columns = new List<ExportColumnInfo>();
			columns.Add(new ExportColumnInfo { Name = "Código", Width = 20 });
			columns.Add(new ExportColumnInfo { Name = "Nome", Width = 40 });
			columns.Add(new ExportColumnInfo { Name = "Unidade", Width = 15 });
			columns.Add(new ExportColumnInfo { Name = "Custo", Width = 15 });
			columns.Add(new ExportColumnInfo { Name = "Valor", Width = 15 });
			columns.Add(new ExportColumnInfo { Name = "Ativo", Width = 15 });
			// The header list sets both the column count and the width loop below, so data cells
			// must be written in this same order.
			if (showErrors) columns.Add(new ExportColumnInfo { Name = "Erro", Width = 90 });


			for (int i = 0; i < columns.Count; i++)
			{
				ICell cell = row.CreateCell(i);
				cell.SetCellValue(columns[i].Name);
				cell.CellStyle = styleHeader;
			}


			foreach (var item in list)
			{
				rowIndex++;

				row = sheet1.CreateRow(rowIndex);

				int cellIndex = 0;

				// cellIndex advances on every write, including the placeholder cost cell, so each
				// value stays under its header whether or not cost is visible.
				row.CreateCell(cellIndex++).SetCellValue(item.Barcode);
				row.CreateCell(cellIndex++).SetCellValue(item.Name);
				row.CreateCell(cellIndex++).SetCellValue(item.ItemUnit);
				if (permissionCost.CanView)
				{
					row.CreateCell(cellIndex++).SetCellValue(Convert.ToDouble(item.Cost));
				}
				else
				{
					// Users without cost view permission get a text placeholder instead of the
					// number, and the column is still filled.
					row.CreateCell(cellIndex++).SetCellValue("Protegido");
				}

				row.CreateCell(cellIndex++).SetCellValue(Convert.ToDouble(item.Value));
				row.CreateCell(cellIndex++).SetCellValue(item.Active ? "Sim" : "Não");
				if (showErrors) row.CreateCell(cellIndex++).SetCellValue(item.Error);

			}

			//Adicionar linhas em branco até o limite de linhas exibidas para o usuário
			while (rowIndex < 20)
			{
				// Pads the sheet to row index 20, i.e. 20 rows under the header; with 3 services
				// rowIndex ends at 3 and rows 4 to 20 are added. A list of 20 or more gets no
				// padding.
				rowIndex++;

				row = sheet1.CreateRow(rowIndex);
				row.CreateCell(0).SetCellValue(" ");
				row.CreateCell(1).SetCellValue(" ");

			}

			for (int c = 0; c < columns.Count; c++)
			{
				// NPOI sets column width in 1/256ths of a character, so a width of 40 becomes
				// 10240.
				sheet1.SetColumnWidth(c, columns[c].Width * 256);
			}

			byte[] fileArray = null;
			using (var memoryStream = new MemoryStream())
			{
				wb.Write(memoryStream);
				fileArray = memoryStream.ToArray();
			}

			return fileArray;
		}

		#endregion

		#region Method B2C

		/// <summary>
		/// Queues the item for every B2C configuration on the Mage, NetSuite or VTEX platforms;
		/// other platforms are skipped, and an empty list does nothing.
		/// </summary>
		public void InsertQueueToB2C(InstallSummaryInfo installSummaryInfo, RalsaZo.Models.Catalog.Item item)
		{
			var processName = "Fila para integração e-Commerce (B2C)";

			try
			{
				foreach (var b2cConfiguration in installSummaryInfo.B2cConfigurationList.Where(aa => aa.B2cPlatformID == B2cPlatformEnum.Mage || aa.B2cPlatformID == B2cPlatformEnum.NetSuite || aa.B2cPlatformID == B2cPlatformEnum.VTEX).ToList())
				{
					Models.Queue.UserQueueSourceEnum queueSource;
					// Mage gets a full service queue entry; NetSuite and VTEX only get a price
					// queue entry.
					if (b2cConfiguration.B2cPlatformID == B2cPlatformEnum.Mage)
					{
						queueSource = Models.Queue.UserQueueSourceEnum.ItemServiceB2cMage;
						logger.WriteMessage(String.Format("{0} [{1}]", processName, b2cConfiguration.B2cPlatformID), String.Format("Verificar se criará fila do serviço [{0} - {1}]", item.ItemID, item.Name), MethodBase.GetCurrentMethod(), null);
					}
					else
					{
						queueSource = Models.Queue.UserQueueSourceEnum.ItemServiceB2cPrice;
						logger.WriteMessage(String.Format("{0} [{1}]", processName, b2cConfiguration.B2cPlatformID), String.Format("Verificar se criará fila do preço do serviço [{0} - {1}]", item.ItemID, item.Name), MethodBase.GetCurrentMethod(), null);
					}

					new B2cIntegrationBusiness(installAttributes, logger, b2cConfiguration).QueueInsertToB2C(queueSource, item.ItemID, item.Name, item.Tags);
				}
			}
			catch (Exception ex)
			{
				string errorMessage = string.Format("Erro ao criar fila do serviço [{0} - {1}] para o e-Commerce: [{2}]", item.ItemID, item.Name, ex.Message);
				logger.WriteError(ex, errorMessage, processName, MethodBase.GetCurrentMethod(), null);
				// The original exception goes to the log; callers get a plain Exception whose
				// message names the item and the original message. An error stops the loop, so
				// later configurations are not queued.
				throw new Exception(errorMessage);
			}
		}

		#endregion

		#region XLS

		/// <summary>
		/// Times the data-access validation and logs the elapsed milliseconds, then turns the rows
		/// in result.Services into an .xls error file with the error column, embedded as a base64
		/// data URI.
		/// </summary>
		public ImportTableValidate ValidateXls(Stream stream, IList<Permission> permissions)
		{
			var sw = Stopwatch.StartNew();

			ImportTableValidate result = new ServiceDataAccess(installAttributes, logger).ValidateXls(stream);

			logger.WriteEvent($"Validação: arquivo XLS serviços", null, MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);

			DownloadFileInfo downloadFileInfo = new DownloadFileInfo("xls");
			 // With no rejected services no file is built, and ErrorsFile stays null.
			 byte[] errorFile = result.Services.Count > 0 ? Export(downloadFileInfo, result.Services, permissions, true) : null;

			result.ErrorsFile = errorFile == null ? null : "data:application/vnd.ms-excel;base64," + Convert.ToBase64String(errorFile);
			result.ErrorsQuantity = result.Services.Count;

			return result;

		}

		/// <summary>
		/// The import and temp-table removal are both keyed by the process id and run entirely in
		/// the data access.
		/// </summary>
		public void ImportXls(string processId)
		{
			new ServiceDataAccess(installAttributes, logger).ImportXls(processId);
		}


		public void RemoveTempTable(string processID)
		{
			new ServiceDataAccess(installAttributes, logger).RemoveTempTable(processID);
		}

		#endregion

		#region Print Service
		/// <summary>
		/// Fills ServiceTemplate.html with the service's fields and returns the HTML.
		/// </summary>
		public string GetPrintableService(int serviceID)
		{
			ServicePrintable servicePrintable = GetServicePrintable(serviceID);

			string html = Application.GetHtmlTemplate("ServiceTemplate.html", installAttributes.SourceId);

			if (installAttributes.IsWhiteLabel)
			{
				// Prepends display: none to the element's inline style, hiding the by-free block
				// only for white-label installs; the by block below is hidden for every install.
				html = html.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
			}

			html = html.Replace("class=\"by\" style=\"", "class=\"by\" style=\"display: none;");

			foreach (PropertyInfo property in servicePrintable.GetType().GetProperties())
			{
				// Every ServicePrintable property replaces its [PropertyName] placeholder,
				// HTML-encoded; the cast means each property must be a string. An unset property
				// encodes to null, and Replace then removes the placeholder.
				html = html.Replace("[" + property.Name + "]", WebUtility.HtmlEncode((string)property.GetValue(servicePrintable, null)));
			}

			return html;
		}

		/// <summary>
		/// Turns a service into display strings; fields that fail their check keep the
		/// ServicePrintable default.
		/// </summary>
		private ServicePrintable GetServicePrintable(int serviceID)
		{
			// An ID of 0 means a service not yet stored, so there is nothing to print.
			if (serviceID == 0)
			{
				throw new Exception("ItemID não pode ser 0.");
			}

			Service service = Get(serviceID);
			ServicePrintable servicePrintable = new ServicePrintable();

			if (service.Barcode != null)
			{
				servicePrintable.BarCode = service.Barcode;
			}

			if (service.Name != null)
			{
				servicePrintable.Name = service.Name;
			}

			if (service.Active)
			{
				servicePrintable.ServiceStatus = "Ativo";
			}
			else
			{
				servicePrintable.ServiceStatus = "Desativado";
			}

			// Negative costs or values are left unset instead of printed. The #,##0.00 format
			// turns 1234.5 into 1,234.50, with separators taken from the current culture.
			if (service.Cost >= 0)
			{
				servicePrintable.Cost = service.Cost.ToString("#,##0.00");
			}

			if (service.Value >= 0)
			{
				servicePrintable.Value = service.Value.ToString("#,##0.00");
			}

			if (service.ItemUnit.Name != null)
			{
				servicePrintable.ServiceUnit = service.ItemUnit.Name;
			}

			// Stamped at build time, so each print shows when it was generated, not when the
			// service changed.
			servicePrintable.CurrentDate = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");

			return servicePrintable;
		}
		#endregion
	}
}
