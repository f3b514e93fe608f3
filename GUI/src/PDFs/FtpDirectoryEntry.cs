using System;


namespace GUI.PDFs
{
    /// <summary>
    /// Plain record of one entry from an FTP directory listing.
    /// </summary>
    public class FtpDirectoryEntry
    {
        public string Name; // file or folder name
        public DateTime CreateTime;
        public bool IsDirectory; // is entry a file or folder?
        public long Size;
        public string Group;
        public string Owner;
        public string Flags;
    }
}
