/*
 * Holds an FTP server name together with its user name and password.
 */
namespace GUI
{
	public struct FTPproperties
	{
		public string FTPname;
		public string FTPuser;
		public string FTPpassword;
	}
}
