/*
 * Connects to the first FTP server in a given list whose root listing contains a
 * CalculatorDownload entry. It keeps that client for later listing of its subfolders, together
 * with a local root directory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GUI.FTP;

namespace GUI
{
    public class Downloader
    {
        /// <summary>
        /// Stays null until the constructor finds a usable server, and the constructor throws
        /// rather than leave it null.
        /// </summary>
        FTPclient ftp = null;

        int documentUpdateSizeKB = 0;
        int databaseUpdateSizeKB = 0;
        int applicationUpdateSizeKB = 0;

        string localRootDirectory = "";

        public Downloader(List<FTPproperties> FtpServers, string LocalRootDirectory)
        {
            localRootDirectory = LocalRootDirectory;

            //Try to establish a connection to the FTP server
            FTPclient tempFtp;
            //For each server, try to connect
            foreach (FTPproperties ftpProp in FtpServers)
            {
                // A connection or listing failure on one server is swallowed so that the next
                // server, in list order, is tried.
                try
                {
                    //Execute connection
                    tempFtp = new FTPclient(ftpProp.FTPname, ftpProp.FTPuser, ftpProp.FTPpassword);

                    //Look if there are files available
                    if (tempFtp.ListDirectory("").Contains("CalculatorDownload"))
                    {
                        // Contains is an exact match against the listed names, so the folder must
                        // appear with exactly this spelling.
                        ftp = tempFtp;
                        break;
                    }
                }
                catch { }
            }
            // This is also reached with an empty server list, so callers must handle the
            // exception.
            if (ftp == null)
                throw new Exception("No server could be reached");
        }

        

        public int GetDocumentUpdateSizeKB()
        {
            return documentUpdateSizeKB;
        }
        public int GetDatabaseUpdateSizeKB()
        {
            return databaseUpdateSizeKB;
        }
        public int GetApplicationUpdateSizeKB()
        {
            return applicationUpdateSizeKB;
        }

        public void CheckForDocumentUpdates()
        {
            List<string> fileList = ftp.ListDirectory("/CalculatorDownload/PDFs");

            foreach (string filename in fileList)
            {
            }
        }


        public void CheckForDatabaseUpdates()
        {

        }
        public void CheckForApplicationUpdates()
        {

        }
        public void SyncDocuments()
        {

        }
        public void SyncDatabase()
        {

        }
        public void SyncApplication()
        {

        }



    }
}
