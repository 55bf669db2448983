/*
 * Reads a flat text file into a DataSet as the Configuration describes, then writes that DataSet
 * out as indented XML, optionally through an XSLT stylesheet. Read must run before Write because
 * Write uses the DataSet that Read stores in ds. When the configured table comes back with no
 * rows, Read records an empty condition, which IsError, IsEmpty and ErrorText then report.
 * Exceptions from either step are rethrown as a new Exception that carries only the original
 * message.
 */
using System;
using System.Data;
using System.Xml;
using System.Xml.Xsl;
using System.Text;
using VELLERO.CommunicationGrid.flx.Data;
using VELLERO.CommunicationGrid.Share.Data;

namespace VELLERO.CommunicationGrid.flx.Logic
{
	/// <summary>
	/// instantiate a DataGrid from a flat text file
	/// </summary>
	///        gEmpty       - Empty dataset
	internal class Grid
	{
	#region Instance Variable
		/// <summary>
		/// Read sets only gEmpty; gNo_Error is the starting state.
		/// </summary>
		private enum grid_error_enum 
		{
			gNo_Error = 0,
			gEmpty,
		}
		Configuration configuration;
		DataSet ds;
		/// <summary>
		/// Stays gNo_Error unless Read finds zero rows, so ErrorText returns an empty string in
		/// every other case.
		/// </summary>
		grid_error_enum eError = grid_error_enum.gNo_Error;
		bool bError = false;
	#endregion
	#region Public Method

		/// <summary>
		/// Class Constructor
		/// </summary>
		/// <param name="configfile">Object Configuration()</param>
		public Grid(Configuration configfile)
		{
			configuration = configfile;
		}
		/// <summary>
		/// Simple error checking
		/// </summary>
		public bool IsError
		{
			get {return bError;}
		}

		/// <summary>
		/// Error Text
		/// </summary>
		public string ErrorText
		{
			// return the error message
			get
			{
				// Any value other than gEmpty falls through to the empty-string return.
				switch (eError)
				{
					default:
						break;
					case grid_error_enum.gEmpty:
						return LocalMsgText.err_flx_empty_data;
				}
				return "";
			}
		}
		
		/// <summary>
		/// Error Checking on an Empty file
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				return eError == grid_error_enum.gEmpty;
			}
		}
		
		/// <summary>
		/// Read a text file into a DataSet
		/// </summary>
		public bool Read()
		{
			bool bRet = true;
			try
			{
				// Each optional setting is passed as "" or 0 when its Is... flag is false. For
				// example, with IsSkipTopRows false, the reader is told to skip 0 top rows.
				FlatFile Input = new FlatFile(
					configuration.Input,
					(configuration.IsInputEncoding ? configuration.InputEncoding : ""),
					configuration.Dataset,
					configuration.Table,
					configuration.Columns,
					configuration.Constants);

				// Any other file type leaves ds unassigned and bRet true.
				if (configuration.FileType == Configuration.file_type_enum.fDelimited)
				{
					ds = Input.ReadDelimited(
						configuration.Delimiter,
						configuration.TextQualifier,
						(configuration.IsSkipTopRows ? configuration.SkipTopRows : 0),
						(configuration.IsSkipBottomRows ? configuration.SkipBottomRows : 0),
						(configuration.IsStartAt ? configuration.StartAt : ""),
						(configuration.IsEndAt ? configuration.EndAt : ""));
						
					// The table is looked up by the configured table name. Zero rows sets the
					// empty state, which Main reports as a warning rather than a fatal error.
					if (ds.Tables[configuration.Table].Rows.Count == 0 )
					{
						bError = true;
						eError = grid_error_enum.gEmpty;
						bRet = false;
					}
				}
				else if (configuration.FileType == Configuration.file_type_enum.fFixed)
				{
					ds = Input.ReadFixed(
						(configuration.IsSkipTopRows ? configuration.SkipTopRows : 0),
						(configuration.IsSkipBottomRows ? configuration.SkipBottomRows : 0),
						(configuration.IsStartAt ? configuration.StartAt : ""),
						(configuration.IsEndAt ? configuration.EndAt : ""));

					if (ds.Tables[configuration.Table].Rows.Count == 0 )
					{
						bError = true;
						eError = grid_error_enum.gEmpty;
						bRet = false;
					}					
				}
			}
			catch (Exception E)
			{
				// The rethrown exception reaches the catch block in Main, which sets the fatal
				// return code.
				throw new Exception(E.Message);
			}

			return bRet;
		}

		/// <summary>
		/// Write the DataSet to XML
		/// </summary>
		public void Write()
		{
			try
			{
				// With a stylesheet, the XML is first written to a temporary file, and that file
				// is the input to the XSLT transform that writes to Output.
				if ( configuration.IsStylesheet )
				{
					string sFileName = File.GetTempFileName();
										
					// A configured OutputEncoding name is resolved with Encoding.GetEncoding;
					// otherwise Encoding.Default is used.
					XmlTextWriter w = new XmlTextWriter(sFileName, (configuration.IsOutputEncoding ? Encoding.GetEncoding(configuration.OutputEncoding) : Encoding.Default));
					w.Formatting = Formatting.Indented;
					w.WriteStartDocument();
					ds.WriteXml(w);
					// The writer is closed before the transform so the temporary file is complete
					// when Transform reads it.
					w.Close();

					try
					{
						XslCompiledTransform xd = new XslCompiledTransform();
						xd.Load(configuration.Stylesheet);
						xd.Transform(sFileName,configuration.Output);
					}
					finally
					{
						// Also run when Load or Transform throws, so no temp file is left behind.
						File.Delete(sFileName);
					}

				}
				else
				{

					// Without a stylesheet, the XML goes straight to the configured Output path
					// with the same encoding choice.
					XmlTextWriter w = new XmlTextWriter(configuration.Output, (configuration.IsOutputEncoding ? Encoding.GetEncoding(configuration.OutputEncoding) : Encoding.Default));
					w.Formatting = Formatting.Indented;
					w.WriteStartDocument();
					ds.WriteXml(w);
					w.Close();				
				}
			}
			catch(Exception E)
			{
				throw new Exception(E.Message);
			}
		}
	#endregion
	}
}
