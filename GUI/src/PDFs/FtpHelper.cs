/*
 * Lists a directory on an FTP server and downloads files from it through FtpWebRequest. Host,
 * Username and Password must be set before any request, and ChangeDirectory sets the folder that
 * every later listing and download uses. Each request is built by CreateRequest from Host plus the
 * current directory. ListDirectory reads the detailed listing line by line and turns each line
 * into an FtpDirectoryEntry with ParseEntry. ParseEntry picks Unix or Windows parsing from the
 * first usable line it sees and keeps that choice for the rest of the instance's life.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
namespace GUI.PDFs
{
    /// <summary>
    /// Verzeichnis auflisten und Dateien laden über System.Net.FtpWebRequest
    /// </summary>
    public class FtpHelper
    {
        #region Properties
        public string Host { set; get; }
        public string Username { set; get; }
        public string Password { set; get; }
        private string currentDirectory = "/";
        /// <summary>
        /// Stays Unknown until ParseEntry sees its first usable line; after that it is never reset,
        /// so a later listing from a server in the other format fails to match.
        /// </summary>
        private FtpDirectoryFormat directoryFormat = FtpDirectoryFormat.Unknown;
        private static readonly Regex unixEntry = new Regex(@"^(?<flags>[\-dl][\-rwxsStT]{9})\S*\s+\d+\s+(?<owner>\S+)\s+(?<group>\S+)\s+(?<size>\d+)\s+(?<date>\w{3}\s+\d{1,2}\s+(\d{1,2}:\d{2}|\d{4}))\s(?<name>.+)$");
        private static readonly Regex windowsEntry = new Regex(@"^(?<date>\d{2}-\d{2}-\d{2,4}\s+\d{1,2}:\d{2}\s*[AP]M)\s+(<DIR>|(?<size>\d+))\s+(?<name>.+)$");
        #endregion

        /// <summary>
        /// Wechselt das Verzeichnis auf dem Server; "\" gilt wie "/"
        /// </summary>
        public void ChangeDirectory(string directory)
        {
            // Backslashes become slashes and outer slashes are trimmed before one leading slash is
            // added, so "\a\b\" gives "/a/b" and "" gives "/". A null argument throws.
            currentDirectory = "/" + directory.Replace('\\', '/').Trim('/');
        }

        private FtpWebRequest CreateRequest(string file, string method)
        {
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(new Uri(Host + currentDirectory.TrimEnd('/') + "/" + file));
            request.Credentials = new NetworkCredential(Username, Password);
            request.Method = method;
            // Binary mode transfers the bytes unchanged, and KeepAlive false closes the connection
            // after each response.
            request.UseBinary = true;
            request.KeepAlive = false;
            return request;
        }

        /// <summary>
        /// Liefert die Einträge des aktuellen Verzeichnisses
        /// </summary>
        public List<FtpDirectoryEntry> ListDirectory()
        {
            List<FtpDirectoryEntry> result = new List<FtpDirectoryEntry>();
            using (FtpWebResponse response = (FtpWebResponse)CreateRequest("", WebRequestMethods.Ftp.ListDirectoryDetails).GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    FtpDirectoryEntry entry = ParseEntry(line);
                    if (entry != null)
                    {
                        result.Add(entry);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Liest eine Zeile der Liste; das Format wird an der ersten Zeile erkannt
        /// </summary>
        private FtpDirectoryEntry ParseEntry(string line)
        {
            // Blank lines and the Unix "total" summary are dropped before detection, so they can't
            // decide the format.
            if (string.IsNullOrWhiteSpace(line) || line.StartsWith("total "))
            {
                return null;
            }
            if (directoryFormat == FtpDirectoryFormat.Unknown)
            {
                // Windows listings start with the numeric date, while Unix listings start with a
                // type letter such as 'd', 'l' or '-'.
                directoryFormat = char.IsDigit(line[0]) ? FtpDirectoryFormat.Windows : FtpDirectoryFormat.Unix;
            }
            FtpDirectoryEntry entry = new FtpDirectoryEntry();
            if (directoryFormat == FtpDirectoryFormat.Windows)
            {
                Match m = windowsEntry.Match(line);
                if (!m.Success)
                {
                    return null;
                }
                // A "<DIR>" line leaves the size group unmatched, which marks the entry as a
                // folder with size 0.
                entry.IsDirectory = !m.Groups["size"].Success;
                entry.Size = entry.IsDirectory ? 0 : Convert.ToInt64(m.Groups["size"].Value);
                // The return value is ignored; on failure the out value is left at
                // default(DateTime).
                DateTime.TryParse(m.Groups["date"].Value, CultureInfo.GetCultureInfo("en-US"), DateTimeStyles.None, out entry.CreateTime);
                entry.Name = m.Groups["name"].Value;
            }
            else
            {
                Match m = unixEntry.Match(line);
                if (!m.Success)
                {
                    return null;
                }
                entry.Flags = m.Groups["flags"].Value;
                entry.IsDirectory = entry.Flags[0] == 'd';
                entry.Owner = m.Groups["owner"].Value;
                entry.Group = m.Groups["group"].Value;
                entry.Size = Convert.ToInt64(m.Groups["size"].Value);
                // Runs of spaces are collapsed, because listings pad a one-digit day with an extra
                // space that the exact formats would reject.
                string date = Regex.Replace(m.Groups["date"].Value, @"\s+", " ");
                if (!DateTime.TryParseExact(date, new[] { "MMM d HH:mm", "MMM d H:mm", "MMM d yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out entry.CreateTime))
                {
                    entry.CreateTime = DateTime.MinValue;
                }
                entry.Name = m.Groups["name"].Value;
                // A symbolic link is listed as "name -> target"; only the part before the arrow is
                // kept.
                if (entry.Flags[0] == 'l' && entry.Name.Contains(" -> "))
                {
                    entry.Name = entry.Name.Substring(0, entry.Name.IndexOf(" -> "));
                }
            }
            return entry;
        }

        /// <summary>
        /// Lädt Dateien des aktuellen Verzeichnisses in den lokalen Ordner
        /// </summary>
        public void DownloadFiles(string localDirectory, string[] files)
        {
            // Files are fetched one after another; if one fails, the exception stops the loop, so
            // files already written stay on disk and the remaining ones are not tried.
            foreach (string file in files)
            {
                using (FtpWebResponse response = (FtpWebResponse)CreateRequest(file, WebRequestMethods.Ftp.DownloadFile).GetResponse())
                using (Stream source = response.GetResponseStream())
                using (FileStream destination = File.Create(Path.Combine(localDirectory, file)))
                {
                    source.CopyTo(destination);
                }
            }
        }
    }
}
