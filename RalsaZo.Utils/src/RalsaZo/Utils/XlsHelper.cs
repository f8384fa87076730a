/*
 * Accepts a stream only if its first bytes match one of two fixed spreadsheet file signatures,
 * then uploads it through AmazonHelper and returns that call's result.
 */
using System.IO;
using RalsaZo.Erp.Interfaces.Logging;

namespace RalsaZo.Utils
{
	public class XlsHelper
	{
		private static bool IsXLS(byte[] buffer)
		{
			byte[] xlsHeader = { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 };

			for (int i = 0; i < xlsHeader.Length; i++)
			{
				if (buffer[i] != xlsHeader[i])
					return false;
			}

			return true;
		}

		private static bool IsXLSX(byte[] buffer)
		{
			//Possivelmente não é uma solução infalível, mas...
			return (buffer[0] == 'P' && buffer[1] == 'K' && buffer[2] == 0x3 && buffer[3] == 0x4);
		}

		public static string UploadXls(int clientID, string newFileName, Stream stream)
		{
			byte[] buffer = new byte[8];
			// The signature is read from the current position, but the upload restarts at 0. The
			// stream must be seekable and should arrive at its start. At most eight bytes are
			// read, and unread slots stay zero.
			stream.Read(buffer, 0, buffer.Length);

			if (!(IsXLS(buffer) || IsXLSX(buffer)))
				throw new FileFormatException("Formato do arquivo inválido.");

			stream.Seek(0, SeekOrigin.Begin);

			return AmazonHelper.UploadStream(AmazonHelper.S3Places.TempNew, clientID, newFileName, stream, null);
		}				
	}
}
