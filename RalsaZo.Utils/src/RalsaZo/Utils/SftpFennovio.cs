/*
 * SftpRemoteFile holds a remote file's name and full name; SftpFennovio has no members.
 */
namespace RalsaZo.Utils
{
    public class SftpFennovio
    {
    }

    public class SftpRemoteFile
    {
        public string Name { get; set; }
        public string FullName { get; set; }
    }
}
