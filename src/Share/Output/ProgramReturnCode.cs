namespace VELLERO.CommunicationGrid.Share.Output
{
	/// <summary>
	/// The program's exit code: 0 while no error is set
	/// </summary>
	public static class ProgramReturnCode
	{
		public enum program_return_codes_enum
		{
			pWARN = 1,
			pERROR = 2,
			pFATAL = 3
		}

		private static int iReturnCode = 0;

		public static program_return_codes_enum Error
		{
			set { iReturnCode = (int)value; }
		}

		public static int ReturnCode
		{
			get { return iReturnCode; }
		}
	}
}
