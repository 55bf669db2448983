// Stand-in for the real function plug-ins, which can't be had: the Now function alone.
using System;
using VELLERO.CommunicationGrid.Share.Interface;

namespace VELLERO.CommunicationGrid.Function
{
	/// <summary>
	/// @Now('format') gives the current local date-time in a .NET format, by default
	/// yyyy-MM-dd HH:mm:ss
	/// </summary>
	public class Now : IFunction
	{
		public string Run(string[] parameters)
		{
			string sFormat = (parameters.Length > 0 && parameters[0] != "") ? parameters[0] : "yyyy-MM-dd HH:mm:ss";
			return DateTime.Now.ToString(sFormat);
		}
	}
}
