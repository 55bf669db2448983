using System;

namespace VELLERO.CommunicationGrid.Share.Output
{
	/// <summary>
	/// Appends dated progress and error lines to a log file
	/// </summary>
	public class Logfile
	{
		public enum logtype_enum
		{
			lNORMAL,
			lERROR
		}

		private string sFileName;

		/// <summary>
		/// The file is only opened by LogToFile, so an empty name is accepted here.
		/// </summary>
		public Logfile(string fileName)
		{
			sFileName = fileName;
		}

		public void LogToFile(string message, logtype_enum type)
		{
			string sType = (type == logtype_enum.lERROR) ? "ERROR" : "NORMAL";
			System.IO.File.AppendAllText(sFileName, String.Format("{0:yyyy-MM-dd HH:mm:ss} {1} {2}", DateTime.Now, sType, message.TrimEnd()) + Environment.NewLine);
		}
	}
}
