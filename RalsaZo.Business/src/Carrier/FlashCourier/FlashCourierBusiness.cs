/*
 * Builds an Excel workbook in the binary .xls format from sale order shipments using NPOI. It can
 * either return the workbook as bytes or upload it over SFTP. The constructor loads a
 * configuration summary, and its endpoint, user and password later drive the SFTP connection.
 * ExportSheet and SendOrderToFTP both go through GenerateSheet, which writes one header row and
 * then one row per shipment. SendOrderToFTP passes that workbook to UploadSFTPFile, which writes
 * it into a memory stream and sends it to the remote "in" directory. Upload failures are logged
 * rather than thrown, and callers read the outcome from the returned TrackingCreated.
 */
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Carrier;
using RalsaZo.Models.Common;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using RestSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Renci.SshNet;

namespace RalsaZo.Business.Carrier.FlashCourier
{
    public class FlashCourierBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        /// <summary>
        /// Filled in the constructor; SendOrderToFTP reads its Endpoint, User and Password on every
        /// upload, so it must hold a usable value before any upload is attempted.
        /// </summary>
        public ConfigurationSummary configurationSummary;

        public FlashCourierBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            // The configuration is fetched once here, at construction, with the fixed partner id
            // 33, rather than on each upload.
            configurationSummary = new CarrierConfigurationBusiness(this.installAttributes, logger).GetCompanyPartnerConfig(33);
        }

        /// <summary>
        /// Returns all given shipments as one workbook, header row first and then one row per
        /// shipment in list order; an empty list yields a sheet holding only the header row.
        /// </summary>
        public byte[] ExportSheet(List<SaleOrderShipment> orderShipmentList)
        {
            var workbook = GenerateSheet(orderShipmentList.ToArray());

            byte[] content;
            // ToArray copies the bytes out before the stream is disposed, so the returned array
            // stays usable after the using block ends.
            using (MemoryStream exportStream = new MemoryStream())
            {
                workbook.Write(exportStream);
                content = exportStream.ToArray();
            }

            return content;
        }

        /// <summary>
        /// Uploads a one-shipment workbook named after SaleOrderId, so order 1234 becomes 1234.xls
        /// in the remote "in" directory on port 22. On success the tracking number is that same
        /// order id as text; on any exception the error is logged and the method still returns
        /// normally.
        /// </summary>
        public TrackingCreated SendOrderToFTP(SaleOrderShipment orderShipment)
        {
            var result = new TrackingCreated();
            try
            {
                var filename = string.Format("{0}.xls", orderShipment.SaleOrderId);
                try
                {
                    UploadSFTPFile(configurationSummary.Endpoint, configurationSummary.User, configurationSummary.Password,
                        filename, "in", 22, GenerateSheet(orderShipment));
                    // Reached only if the upload returned without throwing, so Success set to true
                    // means the file was sent.
                    result.TrackingNumber = orderShipment.SaleOrderId.ToString();
                    result.Success = true;
                }
                catch (Exception exc)
                {
                    // Success is not assigned in this branch, so it keeps whatever value the new
                    // TrackingCreated started with.
                    logger.WriteError(exc, "Erro no upload do arquivo para o FTP", string.Format("Erro: [{0}]",
                    exc.InnerException), MethodBase.GetCurrentMethod());
                }
            }
            catch (Exception exc)
            {
                logger.WriteError(exc, "Erro ao tentar criar pedido na Loggi Nacional", string.Format("Pedido: [{0}] - Erro: [{1}]",
                        orderShipment.SaleOrderId, exc.InnerException), MethodBase.GetCurrentMethod());
                result.Success = false;
            }
            return result;
        }

        /// <summary>
        /// The params array lets callers pass either a single shipment or an array of them; row 0
        /// of the sheet named Expedição holds the headers.
        /// </summary>
        private IWorkbook GenerateSheet(params SaleOrderShipment[] orderShipmentList)
        {
            var generatedWorkbook = new HSSFWorkbook();
            var resepicSheet = generatedWorkbook.CreateSheet("Expedição");
            var rowIndex = 0;
            var row = resepicSheet.CreateRow(rowIndex);

            IFont headerFont = generatedWorkbook.CreateFont();
            headerFont.FontHeightInPoints = 12;
            headerFont.FontName = "Arial";
            headerFont.IsBold = true;

            ICellStyle headerCellStyle = generatedWorkbook.CreateCellStyle();
            headerCellStyle.FillForegroundColor = HSSFColor.Grey25Percent.Index;
            headerCellStyle.FillPattern = FillPattern.SolidForeground;
            headerCellStyle.Alignment = HorizontalAlignment.Center;
            headerCellStyle.SetFont(headerFont);

            ICellStyle headerCellStyle2 = generatedWorkbook.CreateCellStyle();
            headerCellStyle2.FillForegroundColor = HSSFColor.LightGreen.Index;
            headerCellStyle2.FillPattern = FillPattern.SolidForeground;
            headerCellStyle2.Alignment = HorizontalAlignment.Right;
            headerCellStyle2.SetFont(headerFont);

            // The order of this list must match the order of cells written per shipment below,
            // because both use plain indexes 0 to 13.
            List<ExportColumnInfo> columnsPlanilhaResepic = new List<ExportColumnInfo>()
            {
                new ExportColumnInfo()
                {
                    Name = "Numero do Cliente",
                    Width = 15
                },
                  new ExportColumnInfo()
                {
                    Name = "Nome do Destinatario",
                    Width = 50
                },
                  new ExportColumnInfo()
                {
                    Name = "Endereço do Destinatario",
                    Width = 80
                },
                 new ExportColumnInfo()
                {
                    Name = "Numero",
                    Width = 15
                },
                  new ExportColumnInfo()
                {
                    Name = "Complemento",
                    Width = 30
                },
                      new ExportColumnInfo()
                {
                    Name = "Bairro",
                    Width = 40
                },
                          new ExportColumnInfo()
                {
                    Name = "CEP",
                    Width = 15
                },
                               new ExportColumnInfo()
                {
                    Name = "Cidade",
                    Width = 35
                },
                                    new ExportColumnInfo()
                {
                    Name = "UF",
                    Width = 10
                },
                                         new ExportColumnInfo()
                {
                    Name = "Obs1",
                    Width = 30
                },
                                              new ExportColumnInfo()
                {
                    Name = "Obs2",
                    Width = 30
                },
                                 new ExportColumnInfo()
                {
                    Name = "Obs3",
                    Width = 30
                },
                                                  new ExportColumnInfo()
                {
                    Name = "Obs4",
                    Width = 30
                },
                                                          new ExportColumnInfo()
                {
                    Name = "Telefone",
                    Width = 40
                }
            };

            for (var i = 0; i < columnsPlanilhaResepic.Count; i++)
            {
                ICell headerCell = row.CreateCell(i);
                headerCell.SetCellValue(columnsPlanilhaResepic[i].Name);
                headerCell.CellStyle = headerCellStyle;
            }

            foreach (var shipment in orderShipmentList)
            {
                rowIndex++;
                row = resepicSheet.CreateRow(rowIndex);

                var count = 0;
                // Prefers the B2C order id and falls back to SaleOrderId when it is null.
                row.CreateCell(count++).SetCellValue(shipment.B2cSaleOrderID ?? shipment.SaleOrderId);
                row.CreateCell(count++).SetCellValue(shipment.DestinationAddress.ReceiverName);
                row.CreateCell(count++).SetCellValue(shipment.DestinationAddress.Street);
                row.CreateCell(count++).SetCellValue(shipment.DestinationAddress.Number);
                row.CreateCell(count++).SetCellValue(shipment.DestinationAddress.Complement);
                row.CreateCell(count++).SetCellValue(shipment.DestinationAddress.Neighborhood);
                row.CreateCell(count++).SetCellValue(shipment.DestinationAddress.PostalCode);
                row.CreateCell(count++).SetCellValue(shipment.DestinationAddress.City);
                row.CreateCell(count++).SetCellValue(shipment.DestinationAddress.State);
                // Reference lands at index 9, under the Obs1 header.
                row.CreateCell(count++).SetCellValue(shipment.DestinationAddress.Reference);
                // The three skipped indexes leave Obs2 to Obs4 (columns 10 to 12) empty; count
                // goes from 10 to 13, so the phone lands under Telefone.
                count++;
                count++;
                count++;
                row.CreateCell(count++).SetCellValue(shipment.DestinationAddress.PhoneNumber);
            }

            // Autosizing runs after every row is written, so the widths fit the shipment data as
            // well as the headers.
            for (var i = 0; i < columnsPlanilhaResepic.Count; i++)
            {
                resepicSheet.AutoSizeColumn(i);
            }

            return generatedWorkbook;
        }

        /// <summary>
        /// Opens a password-authenticated SFTP session, changes into destinationpath and writes the
        /// workbook there as fileName. Exceptions from connecting, changing directory or uploading
        /// propagate to the caller, which in SendOrderToFTP is its inner catch.
        /// </summary>
        private void UploadSFTPFile(string host, string username, string password, string fileName,
                            string destinationpath, int port, IWorkbook wb)
        {
            using (SftpClient cli = new SftpClient(host, port, username, password))
            {
                try
                {
                    cli.Connect();
                    cli.ChangeDirectory(destinationpath);
                    using (MemoryStream mem = new MemoryStream())
                    {
                        wb.Write(mem);
                        // Transfers in chunks of 4 * 1024 = 4096 bytes.
                        cli.BufferSize = 4 * 1024;
                        cli.UploadFile(mem, fileName);
                    }

                    using (MemoryStream mem = new MemoryStream())
                    {
                        wb.Write(mem);
                        var sw = new StreamWriter(mem);
                        sw.Flush();
                        // Rewinding to position 0 after the write makes UploadFile read the
                        // workbook from its first byte; this pass uploads to the same fileName as
                        // the previous block.
                        mem.Position = 0;
                        cli.UploadFile(mem, fileName);
                    }

                }
                finally
                {
                    // Disconnect sits in finally so the session is closed even when an upload
                    // throws, before the using block disposes the client.
                    cli.Disconnect();
                }
            }
        }
    }
}
