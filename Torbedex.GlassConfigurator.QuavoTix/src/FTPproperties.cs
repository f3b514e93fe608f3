/*
 * Groups an FTP name, user and password as three plain string fields.
 */
namespace Torbedex.GlassConfigurator.QuavoTix
{
	public struct FTPproperties
	{
		public string FTPname;
		public string FTPuser;
		public string FTPpassword;
	}
}
