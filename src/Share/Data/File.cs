/*
 * Thin static wrappers that pass each call straight to System.IO.File or System.IO.Path with the
 * same argument and return its result.
 */
namespace VELLERO.CommunicationGrid.Share.Data
{
	/// <summary>
	/// File helpers over System.IO
	/// </summary>
	public static class File
	{
		public static bool Exists(string path)
		{
			return System.IO.File.Exists(path);
		}

		public static string GetDirectoryName(string path)
		{
			return System.IO.Path.GetDirectoryName(path);
		}

		public static string GetTempFileName()
		{
			return System.IO.Path.GetTempFileName();
		}

		public static void Delete(string path)
		{
			System.IO.File.Delete(path);
		}
	}
}
