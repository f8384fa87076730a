/*
 * Declares a disposable remote file session: connection state, a settable buffer size, directory
 * change and listing, stream-based upload and download, text reading, deletion, and explicit
 * disconnect.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace RalsaZo.Utils
{
    public interface ISftpSession : IDisposable
    {
        uint BufferSize { get; set; }
        bool IsConnected { get; }

        void ChangeDirectory(string path);
        void UploadFile(Stream input, string path);
        List<SftpRemoteFile> ListDirectory(string path);
        string ReadAllText(string path);
        void DownloadFile(string path, Stream output);
        void DeleteFile(string path);
        void Disconnect();
    }
}
