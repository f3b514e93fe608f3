using System.Collections.Generic;
using System.Linq;
using GUI.PDFs;

namespace GUI.FTP
{
    /// <summary>
    /// Verbindung zu einem FTP-Server für den Downloader; listet über FtpHelper
    /// </summary>
    public class FTPclient
    {
        private FtpHelper fh;

        public FTPclient(string host, string user, string password)
        {
            fh = new FtpHelper() { Host = host.Contains("://") ? host : "ftp://" + host, Username = user, Password = password };
        }

        /// <summary>
        /// Namen der Einträge eines Verzeichnisses; "" ist die Wurzel
        /// </summary>
        public List<string> ListDirectory(string directory)
        {
            fh.ChangeDirectory(directory);
            return fh.ListDirectory().Select(e => e.Name).ToList();
        }
    }
}
