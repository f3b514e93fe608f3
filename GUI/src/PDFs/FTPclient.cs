/*
 * Mirrors a folder tree from the first reachable FTP server in a list into a local root directory,
 * and checks remote version marker files for database and application updates. The constructor
 * picks the server and configures the shared FtpHelper. CheckForNewDocuments compares the remote
 * and local trees and fills four path lists, which Sync then applies while raising ChangeProgress.
 * CheckForNewDatabase must run before SyncDatabase, because it sets the database file name and
 * size that SyncDatabase and HasDatabaseUpdates rely on. Each listing call changes the helper's
 * remote directory, so listing and downloading share that state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.IO;
namespace GUI.PDFs
{
    public class FTPclient
    {
        #region Properties
        /// <summary>
        /// Set true only when the constructor reaches a server. The document, database and
        /// application checks do nothing while it is false.
        /// </summary>
        private bool ftpIsValid = false;
        public string Address { set; get; }
        public string User { set; get; }
        public string Password { set; get; }
        /// <summary>
        /// Sum, in whole KB, of the remote sizes of files queued for download. Each size is divided
        /// by 1024 and truncated, so a 3000-byte file adds 2 and a file under 1 KB adds 0.
        /// </summary>
        private int updateSizeKB = 0;
        /// <summary>
        /// Stays 0 unless CheckForNewDatabase finds a newer version marker. A database file under 1
        /// KB, or one missing from the listing, therefore makes HasDatabaseUpdates report false.
        /// </summary>
        private int databaseUpdateSizeKB = 0;
        public int DatabaseUpdateSizeKB {
            get { return databaseUpdateSizeKB; }
        }
        public int UpdateSizeKB
        {
            get { return updateSizeKB; }
        }
        /// <summary>
        /// The four lists hold full local paths built as root + "/" + folder + "/" + name.
        /// CheckForNewDocuments fills them and Sync consumes them, and nothing in this class clears
        /// them between runs.
        /// </summary>
        private List<string> files4Delete = new List<string>();
        private List<string> folders4Delete = new List<string>();
        private List<string> files4Copy = new List<string>();
        private List<string> folders4Copy = new List<string>();
        /// <summary>
        /// Local root directory that prefixes every local path. Sync removes this prefix again to
        /// get the matching remote folder.
        /// </summary>
        private string currentLocation;

        public bool HasUpdates
        {
            get
            {
                if (files4Delete.Count > 0 || folders4Delete.Count > 0 || files4Copy.Count > 0 || folders4Copy.Count > 0)
                {
                    return true;
                }
                return false;
            }
        }
        public bool HasDatabaseUpdates
        {
            get
            {
                if (databaseUpdateSizeKB > 0)
                {
                    return true;
                }
                return false;
            }
        }
        #endregion
        /// <summary>
        /// Shared helper for listing and for Sync downloads. Its current directory is changed by
        /// each listing, so every caller sets the directory before using it.
        /// </summary>
        private FtpHelper fh = new FtpHelper();
        #region Constructors
        /// <summary>
        /// Servers are tried in list order, and the first one that answers a root listing becomes
        /// active. Exceptions are swallowed, so if no server is reachable ftpIsValid stays false
        /// and the object is still created.
        /// </summary>
        public FTPclient(List<Torbedex.GlassConfigurator.QuavoTix.FTPproperties> FtpServers, string LocalRootDirectory)
        {
            this.currentLocation = LocalRootDirectory;
            foreach (Torbedex.GlassConfigurator.QuavoTix.FTPproperties Ftp in FtpServers)
            {
                try {
                    if (CheckConnection(Ftp))
                    {
                        this.Address = Ftp.FTPname;
                        this.User = Ftp.FTPuser;
                        this.Password = Ftp.FTPpassword;
                        ftpIsValid = true;
                        fh.Host = "ftp://" + Ftp.FTPname; 
                        fh.Username = Ftp.FTPuser;
                        fh.Password = Ftp.FTPpassword;
                        break;
                    }
                } catch { }
            }
        }
        /// <summary>
        /// Prüft die Verbindung
        /// </summary>
        /// <param name="server">Die Serverkonfiguration</param>
        /// <returns></returns>
        private bool CheckConnection(Torbedex.GlassConfigurator.QuavoTix.FTPproperties server)
        {
            bool ret=false;
            try{
            // A root listing with the given credentials is the whole test. Any exception, such as
            // a refused login or a timeout, yields false.
            System.Net.FtpWebRequest request = (System.Net.FtpWebRequest)System.Net.WebRequest.Create(new Uri("ftp://" + server.FTPname + "/"));
            request.Credentials = new NetworkCredential(server.FTPuser, server.FTPpassword);
                //Liste aller Dateien
            request.Method = System.Net.WebRequestMethods.Ftp.ListDirectory;
            FtpWebResponse response = (FtpWebResponse)request.GetResponse();
            // The listing body is never read. Closing the response only releases the connection.
            response.Close();
            ret = true;
            }
            catch { ret = false; }
            return ret;
        }
        #endregion
        #region DownloadMethods
        /// <summary>
        /// Liefert eine Liste aller Dateien im RemoteFolder des FTP Servers ohne Pfad
        /// </summary>
        /// <param name="remoteFolder">Root Order</param>
        /// <returns>Dateiliste</returns>
        private List<string> GetFileList(string remoteFolder)
        {
            List<string> result = new List<string>();
            // The leading slash makes the path start at the server root, so an empty folder name
            // lists "/" and "PDFs/Sub" lists that subfolder.
            fh.ChangeDirectory("/"+remoteFolder);
            foreach (FtpDirectoryEntry item in fh.ListDirectory())
	        {
                result.Add(item.Name);
	        }
           return result;
        }
        /// <summary>
        /// Liefert die Root Directory Liste
        /// </summary>
        /// <returns></returns>
        private List<string>  GetFileList()
        {
            return GetFileList("");
        }
        /// <summary>
        /// Lists the folder and returns the size, in KB, of the entry whose name matches exactly,
        /// or 0 if none matches. For example, 5242880 bytes gives 5120.
        /// </summary>
        private int GetFileSize(string remoteFolder,string filename)
        {
            int res=0;
            List<string> result = new List<string>();
            fh.ChangeDirectory("/" + remoteFolder);
            
            foreach (FtpDirectoryEntry item in fh.ListDirectory())
            {
                if(item.Name==filename)
                {
                    res=(int)(item.Size/1024);
                }
                result.Add(item.Name);
            }
            return res;
        }
        /// <summary>
        /// Lädt eine Datei herunter 
        /// </summary>
        /// <param name="remoteFolder">Download Folder</param>
        /// <param name="filename">Name der Datei ohne Ordner</param>
        /// <param name="destinationFolder">Zielordner</param>
        /// <param name="destinationFile">Zieldateiname</param>
        private void DownloadFile(string remoteFolder, string filename, string destinationFolder, string destinationFile)
        {
            try
            {
                using (WebClient request = new WebClient())
                {
                    request.Credentials = new NetworkCredential(User, Password);
                    byte[] fileData;
                    // An empty folder name gives a URL without a doubled slash.
                    if (remoteFolder == "")
                    {
                        fileData = request.DownloadData("ftp://" + Address + "/" + filename);
                    }
                    else
                    {
                        fileData = request.DownloadData("ftp://" + Address + "/" + remoteFolder + "/" + filename);
                    }
                    using (FileStream file = File.Create(destinationFolder + "/" + destinationFile))
                    {
                        file.Write(fileData, 0, fileData.Length);
                    }
                }
            }
            catch (Exception ex)
            {
                GUI.Properties.Settings.Default.lastFTPError = DateTime.UtcNow + ": " + ex.ToString();
                GUI.Properties.Settings.Default.Save();
                throw ex;
            }
        }
        /// <summary>
        /// Lädt eine Datei in den Root ordner direkt
        /// </summary>
        /// <param name="filename">Dateiname</param>
        /// <param name="destinationFolder">Ziel</param>
        /// <param name="destinationFile">Zieldateiname</param>
        private void DownloadFile(string filename, string destinationFolder, string destinationFile)
        {
            DownloadFile("", filename, destinationFolder, destinationFile);
        }
        /// <summary>
        /// Alternative Version Datei herunter zu laden
        /// </summary>
        /// <param name="file"></param>
        /// <param name="remoteDir"></param>
        /// <param name="localdestination"></param>
        private void Download(string file, string remoteDir, string localdestination)
        {
            try
            {
                string url;
                if (remoteDir == "")
                {
                    url = "ftp://" + Address + "/" + file;
                }
                else
                {
                    url = "ftp://" + Address + "/" + remoteDir + "/" + file;
                }
                Uri uri = new Uri(url);
                if (uri.Scheme != Uri.UriSchemeFtp)
                {
                    return;
                }
                FtpWebRequest req = (FtpWebRequest)FtpWebRequest.Create(uri);
                req.Credentials = new NetworkCredential(User, Password);
                req.KeepAlive = false;
                req.Method = WebRequestMethods.Ftp.DownloadFile;
                req.UseBinary = true;
                req.Proxy = null;
                req.UsePassive = false;
                FtpWebResponse res = (FtpWebResponse)req.GetResponse();
                Stream resst = res.GetResponseStream();
                FileStream ostream = new FileStream(localdestination, FileMode.Create);
                int buffSize = 2048;
                byte[] bytes = new byte[buffSize];
                // Read returns 0 only at the end of the stream, which ends the copy loop.
                int dataRead = resst.Read(bytes, 0, buffSize);
                while (dataRead > 0)
                {
                    ostream.Write(bytes, 0, dataRead);
                    dataRead = resst.Read(bytes, 0, buffSize);
                }
                ostream.Close();
                res.Close();
            }
            catch
            {
            }
        }
        #endregion
        #region Sync
        /// <summary>
        /// New release check
        /// </summary>
        public void CheckForNewDocuments()
        {
            CheckForNewDocuments("PDFs");
        }
        /// <summary>
        /// check for new Releases
        /// </summary>
        /// <param name="RootFolder">Name des Root Folders der überprüft wird</param>
        public void CheckForNewDocuments(string RootFolder)
        {
            // An empty remote listing leaves all lists unchanged, so local content below that
            // folder is not queued for deletion.
            if (ftpIsValid && GetFileList(RootFolder).Count > 0)
            {
                #region Suche alles lokal vermerken

                try
                {
                    // Enumeration covers one level only; the recursion below handles deeper
                    // levels. A missing local folder throws, the exception is ignored, and nothing
                    // is queued for deletion.
                    foreach (var item in System.IO.Directory.EnumerateDirectories(this.currentLocation + "/"+RootFolder+"/"))
                    {
                        this.folders4Delete.Add(item);
                    }
                }
                catch { }
                try
                {
                    foreach (var item in System.IO.Directory.EnumerateFiles(this.currentLocation + "/"+RootFolder+"/"))
                    {
                        this.files4Delete.Add(item);
                    }
                }
                catch { }
                #endregion

                #region Überprüfe ob Update nötig ist

                foreach (var item in GetFileList(RootFolder)) //Liste kommt vom anderen FTP
                {
                    // Skips names that cannot be used as one local path segment.
                    if (!IsPlainEntryName(item))
                    {
                        continue;
                    }
                    // A dot marks a file and its absence marks a folder, so a remote folder whose
                    // name contains a dot is handled as a file.
                    if (item.Contains("."))
                    {

                        int FileSize = 0;
                        FileSize = this.GetFileSize(RootFolder, item);
                        // Existiert eine Datei hier zu nicht? = > Zeit für ein Update
                        if (!System.IO.File.Exists(this.currentLocation + "/" + RootFolder + "/" + item))
                        {
                            this.files4Copy.Add(currentLocation + "/" + RootFolder + "/" + item);
                            this.updateSizeKB += FileSize;
                        }
                        //eine Datei hier lokal Vorhanden?
                        if (System.IO.File.Exists(this.currentLocation + "/" + RootFolder + "/" + item) && FileSize != ((int)new FileInfo(this.currentLocation + "/" + RootFolder + "/" + item).Length / 1024))
                        {
                            this.files4Copy.Add(currentLocation + "/" + RootFolder + "/" + item);
                            this.updateSizeKB += FileSize;
                        }
                        else
                        {
                            // List.Remove compares strings exactly, so an entry is dropped only
                            // when the enumerated path has the same spelling as the one built
                            // here.
                            this.files4Delete.Remove(currentLocation + "/" + RootFolder + "/" + item);
                        }
                    }
                    // The "Database" folder is left to the database methods and never mirrored or
                    // recursed into here.
                    if (!item.Contains(".") && item != "Database")
                    {
                        //ist hier ein Ordner vorhanden?
                        if (System.IO.Directory.Exists(this.currentLocation + "/" + RootFolder + "/" + item) == false)
                        {
                            this.folders4Copy.Add(currentLocation + "/" + RootFolder + "/" + item);
                        }
                        //ist der Ordner hier lokal vorhanden?
                        if (System.IO.Directory.Exists(this.currentLocation + "/" + RootFolder + "/" + item))
                        {
                            this.folders4Delete.Remove(currentLocation + "/" + RootFolder + "/" + item);
                        }
                        if (GetFileList(RootFolder).Count > 0)
                        {
                            // For a folder that does not exist locally, the recursive local
                            // enumeration fails and is ignored. Every remote file inside it is
                            // then missing locally and gets queued.
                            CheckForNewDocuments(RootFolder + "/" + item);
                        }
                    }
                }
                #endregion
            }
        }
        /// <summary>
        /// Prüft, ob ein Eintrag der Serverliste ein einfacher Datei- bzw. Ordnername ist
        /// </summary>
        private static bool IsPlainEntryName(string name)
        {
            // Rejects null or empty names, names made only of spaces and dots (such as "." and
            // ".."), and names containing characters invalid in file names, such as "/".
            return !string.IsNullOrEmpty(name)
                && name.Trim(' ', '.').Length > 0
                && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }
        /// <summary>
        /// performes the sync
        /// </summary>
        public void Sync( )
        {
            #region Ordner erstellen

            if (this.folders4Copy.Count > 0)
            {
                foreach (var item in this.folders4Copy)
                {
                    System.IO.Directory.CreateDirectory(item);
                }
            }
            #endregion

            #region Ordner löschen

            if (this.folders4Delete.Count > 0)
            {
                foreach (var item in this.folders4Delete)
                {
                    try
                    {
                        System.IO.Directory.Delete(item, true);
                    }
                    catch { }
                }
            }
            #endregion

            #region Dateien löschen
            if (this.files4Delete.Count > 0)
            {
                foreach (var item in this.files4Delete)
                {
                    try
                    {
                        System.IO.File.Delete(item);
                    }catch{ }
                }
            }
            #endregion

            #region Dateien erstellen bzw. updaten

            if (this.files4Copy.Count > 0)
            {
                int count = 0;
                foreach (var item in this.files4Copy)
                {
                    count++;
                    System.Console.WriteLine(count + "/" + this.files4Copy.Count);
                    // Integer percentage of queued files handled so far: the third of 8 files
                    // reports 3 * 100 / 8 = 37.
                    ChangeProgressValue(count * 100 / this.files4Copy.Count);
                    // The remote folder is the item's local directory with the currentLocation
                    // text removed, so the remote tree below the server root mirrors the local
                    // tree below the root.
                    fh.ChangeDirectory(Path.GetDirectoryName(item).Replace(this.currentLocation,""));
                    fh.DownloadFiles(Path.GetDirectoryName(item), new string[] { Path.GetFileName(item) });
                }
            }
            #endregion
        }

        #endregion
        #region database
        /// <summary>
        /// Empty until CheckForNewDatabase runs with a valid server, so SyncDatabase depends on
        /// that call having happened first.
        /// </summary>
        private string databasefilename = "";
        private string DatabaseFolderName = "Database";
        /// <summary>
        /// Checks if DataBase Update neccessary
        /// </summary>
        /// <param name="currentDatabaseVersion"></param>
        public void CheckForNewDatabase(long currentDatabaseVersion)
        {
            if (ftpIsValid)
            {
                databasefilename = "Torbedex_Flachglas_Konfigurator_vNxt.db";
                foreach (string item in GetFileList(DatabaseFolderName)) //Liste kommt vom anderen FTP
                {
                    if (item.EndsWith(".txt") && currentDatabaseVersion < Convert.ToInt64(item.Replace(".txt", "")))
                    {
                        this.databaseUpdateSizeKB = this.GetFileSize(DatabaseFolderName, databasefilename);
                    }
                }
            }
        }
        /// <summary>
        /// führt das Update aus
        /// </summary>
        public void SyncDatabase()
        {
            // Writes under a separate "_new" name in the local Database folder, so the existing
            // database file is not touched here.
            DownloadFile(DatabaseFolderName, databasefilename, currentLocation + "/Database/", "Torbedex_Flachglas_Konfigurator_vNxt_new.db");
        }
        #endregion

        /// <summary>
        /// Finds the highest "ApplicationVersion_&lt;version&gt;.txt" in the remote root. The
        /// prefix, the suffix and all dots are removed before parsing, so
        /// "ApplicationVersion_1.2.3.txt" gives 123. Returns 0 when there is no such file or no
        /// valid server.
        /// </summary>
        public int CheckForNewApplicationUpdate()
        {
            int res=0;
            // Without a reachable server there is nothing to list, as in the other checks.
            if (ftpIsValid)
            {
                foreach (string item in GetFileList()) //Liste kommt vom anderen FTP
                {
                    if (item.EndsWith(".txt") && item.StartsWith("ApplicationVersion_"))
                    {
                        res = Math.Max(res, Convert.ToInt32(item.Replace(".txt", "").Replace("ApplicationVersion_","").Replace(".","")));
                    }
                }
            }
            return res;
        }

        #region ApplicationUpdate
        
        /// <summary>
        /// Takes one directory-listing line with an 8-character date and a 7-character time,
        /// followed by "&lt;DIR&gt;" or a size, and returns the name after them. For example, a
        /// line ending in "1234 report.pdf" gives "report.pdf". Only the first space after the size
        /// is used, so names containing spaces stay whole. A line shorter than the fixed widths
        /// makes Substring throw ArgumentOutOfRangeException.
        /// </summary>
        protected string ParseWindowsDirectoryListing(string text)
        {
            text = text.Trim();
            string date = text.Substring(0, 8);
            text = text.Substring(8).Trim();
            string time = text.Substring(0, 7);
            text = text.Substring(7).Trim();
            if (text.Substring(0, 5) == "<DIR>")
            {
                text = text.Substring(5).Trim();
            }
            else
            {
                int pos = text.IndexOf(' ');
                text = text.Substring(pos).Trim();
            }

            return text;
        }
        #endregion
        #region ProgressEvents
        /// <summary>
        /// Carries a percentage from 0 to 100. ChangeProgress is declared as a plain EventHandler,
        /// so handlers must cast EventArgs to this type to read it.
        /// </summary>
        public class ProgressEventArgs : EventArgs
        {
            public int progress;
        }
        //declare an event of type "EventHandler"
        public event EventHandler ChangeProgress;
        /// <summary>
        /// Called from Sync once per downloaded file. The handler is copied to a local first, so
        /// the null check and the call see the same delegate.
        /// </summary>
        protected void ChangeProgressValue(int progress)
        {
            //to raise ChangeProgress event
            //copy ChangeProgress event to a temp variable (C# thread-safety)
            //this assures th ChangeProgress != null
            EventHandler temp = ChangeProgress;
            if (temp != null)
            {
                ProgressEventArgs e = new ProgressEventArgs();
                e.progress = progress;
                //Raise the event
                temp(this, e);
            }
        }
        #endregion
    }
}
