namespace GUI.PDFs
{
	/// <summary>
	/// Unknown is 2, so a default-initialized value of this type reads as Unix.
	/// </summary>
	public enum FtpDirectoryFormat
	{
		/// <summary>
		/// The FTP response format is not yet known.
		/// </summary>
		Unknown = 2,

		/// <summary>
		/// Directory entries returned by the FTP server are of the format used by the Unix FTP service.
		/// </summary>
		Unix = 0,

		/// <summary>
		/// Directory entries returned by the FTP server are of the format used by the Microsoft IIS FTP service.
		/// </summary>
		Windows = 1
	}
}
