/*
 * Loads a zip archive entry eagerly: its lower-cased path and extension, its whole text trimmed,
 * and a number from the deepest numeric folder in its path. It can also make an in-memory copy of
 * the raw bytes, and Dispose releases only that copy.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace RalsaZo.Models.Common
{
    public class ZipEntryInfo : IDisposable
    {
        #region Fields
        private bool disposedValue;
        #endregion

        #region Properties
        public string Name { get; private set; }

        public string Extension { get; private set; }

        public string Content { get; private set; }

        public Stream StreamContent { get; }

        public long Document { get; }

        #endregion

        #region Construtor
        public ZipEntryInfo(ZipArchiveEntry entry, bool createStream = false)
        {
            Name = entry.FullName.ToLower();
            Extension = Path.GetExtension(entry.Name).ToLower();
            // Reads the text through one Open call; the optional copy below calls Open again to
            // get a fresh stream.
            Content = new StreamReader(entry.Open()).ReadToEnd().Trim();
            Document = GetLastFolder(entry.FullName);

            if (createStream)
            {
                StreamContent = new MemoryStream();
                entry.Open().CopyTo(StreamContent);
                // Rewinds the copy so readers start at the first byte, not at the end where CopyTo
                // left it.
                StreamContent.Position = 0;
            }
        }
        #endregion

        #region Private Methods
        private static long GetLastFolder(string fullFilePath)
        {
            var paths = fullFilePath.Split('/').ToArray();

            // Starts at the second-to-last segment, so the file name is skipped. "a/123/x/f.xml"
            // tests "x", then "123", and returns 123. With no numeric folder, or no '/' at all
            // (the loop starts at -1), the result is 0.
            for (var i = paths.Count() - 2; i >= 0; i--)
                if (long.TryParse(paths[i], out var document))
                    return document;

            return 0;
        }
        #endregion

        #region Dispose
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeat Dispose calls do nothing. StreamContent is null when no copy
            // was made, hence the null checks.
            if (!disposedValue)
            {
                if (disposing)
                {
                    StreamContent?.Close();
                    StreamContent?.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Não altere este código. Coloque o código de limpeza no método 'Dispose(bool disposing)'
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
