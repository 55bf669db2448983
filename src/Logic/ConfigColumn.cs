/*
 * Holds one column definition read from the configuration file: a name, a single position, and a
 * start and end position. Each value has a companion bool flag that is stored separately.
 */
namespace VELLERO.CommunicationGrid.flx.Logic
{
	/// <summary>
	/// Stores the column definition information from the configuration file
	/// </summary>
	internal class ConfigColumn
	{
		private string sName="";
		/// <summary>
		/// The setters never touch the flags, so a caller must set IsName, IsPosition,
		/// IsPositionStart or IsPositionEnd itself to mark the matching value as given.
		/// </summary>
		private bool bName=false;
		private int  iPosition=0;
		private bool bPosition=false;
		private int  iPositionStart=0;
		private bool bPositionStart=false;
		private int  iPositionEnd=0;
		private bool bPositionEnd=false;

		public bool IsName
		{
			get {return bName;}
			set {bName=value;}
		}
		public string Name
		{
			get {return sName;}
			set {sName=value;}
		}
		public bool IsPosition
		{
			get {return bPosition;}
			set {bPosition=value;}
		}
		public int Position
		{
			get {return iPosition;}
			set {iPosition=value;}
		}
		public bool IsPositionStart
		{
			get {return bPositionStart;}
			set {bPositionStart=value;}
		}
		public int PositionStart
		{
			get {return iPositionStart;}
			set {iPositionStart=value;}
		}
		public bool IsPositionEnd
		{
			get {return bPositionEnd;}
			set {bPositionEnd=value;}
		}
		public int PositionEnd
		{
			get {return iPositionEnd;}
			set {iPositionEnd=value;}
		}
	}
}
