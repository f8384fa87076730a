/*
 * Turns a requested file-type string into a download type, its MIME content type and its file
 * extension, and builds download file names from them. The constructor normalizes the text, picks
 * the matching case, and sets all three properties together. Names that aren't recognized fall
 * back to the legacy Excel format instead of failing.
 */
using System;

namespace RalsaZo.Models.Common
{
    public class DownloadFileInfo
    {
        public DownloadFileTypesEnum FileType { get; set; }
        public string Extension { get; set; }
        public string ContentType { get; set; }

        public DownloadFileInfo(string fileType)
        {
            // Only null or empty input throws. Whitespace-only text such as "  " passes this
            // check, trims to "" and lands in the xls default.
            if (string.IsNullOrEmpty(fileType))
            {
                throw new InvalidOperationException(string.Format("Tipo desconhecido. FileType={0}", fileType));
            }

            // Case and spacing are normalized before matching, so " PDF " selects the pdf case.
            fileType = fileType.ToLower().Trim();

            switch (fileType)
            {
                case "xlsx":
                    this.FileType = DownloadFileTypesEnum.Xlsx;
                    this.ContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                    this.Extension = "xlsx";
                    break;

                case "doc":
                    this.FileType = DownloadFileTypesEnum.Doc;
                    this.ContentType = "application/msword";
                    this.Extension = "doc";
                    break;

                case "pdf":
                    this.FileType = DownloadFileTypesEnum.Pdf;
                    this.ContentType = "application/pdf";
                    this.Extension = "pdf";
                    break;

                case "csv":
                    this.FileType = DownloadFileTypesEnum.Csv;
                    this.ContentType = "text/csv";
                    this.Extension = "csv";
                    break;

                case "txt":
                    this.FileType = DownloadFileTypesEnum.Txt;
                    this.ContentType = "text/plain";
                    this.Extension = "txt";
                    break;

                case "zip":
                    this.FileType = DownloadFileTypesEnum.Zip;
                    this.ContentType = "application/zip";
                    this.Extension = "zip";
                    break;

                // Any unrecognized value, for example "docx" or "json", becomes xls with the
                // ms-excel content type rather than raising an error.
                default:
                    this.FileType = DownloadFileTypesEnum.Xls;
                    this.ContentType = "application/vnd.ms-excel";
                    this.Extension = "xls";
                    break;
            }

        }

        /// <summary>
        /// Swaps spaces for underscores and appends the chosen extension, e.g. "Sales Report" with
        /// pdf gives "Sales_Report.pdf".
        /// </summary>
        public string GetFileName(string fileName)
        {
            return string.Format("{0}.{1}", fileName.Replace(" ", "_"), this.Extension);
        }
    }


}
