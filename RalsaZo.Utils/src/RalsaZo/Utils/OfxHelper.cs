using System.IO;
using System.Linq;

namespace RalsaZo.Utils
{
    /// <summary>
    /// Detects OFX bank statement files by looking for known tag names anywhere in the content.
    /// </summary>
    public class OfxHelper
    {
        public static bool IsOFX(Stream stream)
        {
            string[] ofxSignatures = {
                "<OFX>",
                "<OFXHEADER>",
                "<SIGNONMSGSRSV1>",
                "<BANKMSGSRSV1>",
                "<CREDITCARDMSGSRSV1>"
            };
            // Reads the whole stream in one Read call, so the stream must be seekable and
            // positioned at its start; the position is rewound to the start before returning.
            byte[] buffer = new byte[stream.Length];
            int bytesRead = stream.Read(buffer, 0, buffer.Length);
            string fileContent = System.Text.Encoding.UTF8.GetString(buffer, 0, bytesRead);

            foreach (string signature in ofxSignatures)
            {
                if (fileContent.Contains(signature))
                {
                    stream.Seek(0, SeekOrigin.Begin);
                    return true;
                }
            }

            stream.Seek(0, SeekOrigin.Begin);
            return false;
        }
    }
}
