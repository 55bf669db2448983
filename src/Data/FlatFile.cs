using System;
using System.Collections;
using System.Data;
using System.Text;
using VELLERO.CommunicationGrid.flx.Logic;

namespace VELLERO.CommunicationGrid.flx.Data
{
	/// <summary>
	/// Reads a delimited or fixed-width text file into a DataSet of one table
	/// </summary>
	internal class FlatFile
	{
		private string sFile;
		private Encoding eEncoding;
		private string sDataset;
		private string sTable;
		private Hashtable hColumns;
		private Hashtable hConstants;

		/// <summary>
		/// Class Constructor
		/// </summary>
		/// <param name="encoding">"" reads UTF-8, unless a byte-order mark says otherwise</param>
		/// <param name="columns">ConfigColumn values keyed by their order number 1..n</param>
		/// <param name="constants">constant name to value</param>
		public FlatFile(string file, string encoding, string dataset, string table, Hashtable columns, Hashtable constants)
		{
			// Code pages such as windows-1252 are not built into .NET; this also serves the
			// output encoding that Grid asks for after the read.
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
			sFile = file;
			eEncoding = (encoding == "") ? Encoding.UTF8 : Encoding.GetEncoding(encoding);
			sDataset = dataset;
			sTable = table;
			hColumns = columns;
			hConstants = constants;
		}

		public DataSet ReadDelimited(string delimiter, string textQualifier, int skipTopRows, int skipBottomRows, string startAt, string endAt)
		{
			ArrayList lColumns = sortedColumns();
			DataSet ds = createDataSet(lColumns);
			foreach (string sLine in dataLines(skipTopRows, skipBottomRows, startAt, endAt))
			{
				ArrayList lFields = splitLine(sLine, delimiter, textQualifier);
				string[] sValues = new string[lColumns.Count];
				for (int i = 0; i < lColumns.Count; i++)
				{
					ConfigColumn cc = (ConfigColumn)hColumns[lColumns[i]];
					int iField = (cc.IsPosition ? cc.Position : (int)lColumns[i]) - 1;
					sValues[i] = (iField < lFields.Count) ? (string)lFields[iField] : "";
				}
				addRow(ds, sValues);
			}
			return ds;
		}

		public DataSet ReadFixed(int skipTopRows, int skipBottomRows, string startAt, string endAt)
		{
			ArrayList lColumns = sortedColumns();
			DataSet ds = createDataSet(lColumns);
			foreach (string sLine in dataLines(skipTopRows, skipBottomRows, startAt, endAt))
			{
				string[] sValues = new string[lColumns.Count];
				for (int i = 0; i < lColumns.Count; i++)
				{
					ConfigColumn cc = (ConfigColumn)hColumns[lColumns[i]];
					int iStart = cc.PositionStart - 1;
					int iLength = Math.Min(cc.PositionEnd, sLine.Length) - iStart;
					sValues[i] = (iLength > 0) ? sLine.Substring(iStart, iLength).Trim() : "";
				}
				addRow(ds, sValues);
			}
			return ds;
		}

		private ArrayList sortedColumns()
		{
			ArrayList lKeys = new ArrayList(hColumns.Keys);
			lKeys.Sort();
			return lKeys;
		}

		/// <summary>
		/// A string column per configured column, in key order, then one per constant
		/// </summary>
		private DataSet createDataSet(ArrayList lColumns)
		{
			DataSet ds = new DataSet(sDataset);
			DataTable dt = ds.Tables.Add(sTable);
			foreach (object oKey in lColumns)
				dt.Columns.Add(((ConfigColumn)hColumns[oKey]).Name, typeof(string));
			ArrayList lConstants = new ArrayList(hConstants.Keys);
			lConstants.Sort();
			foreach (string sName in lConstants)
				dt.Columns.Add(sName, typeof(string)).DefaultValue = hConstants[sName];
			return ds;
		}

		private void addRow(DataSet ds, string[] sValues)
		{
			DataRow dr = ds.Tables[sTable].NewRow();
			for (int i = 0; i < sValues.Length; i++) dr[i] = sValues[i];
			ds.Tables[sTable].Rows.Add(dr);
		}

		/// <summary>
		/// The file's lines less the skipped top and bottom rows, then only those after the first
		/// line containing startAt and before the first containing endAt; empty lines are dropped.
		/// </summary>
		private ArrayList dataLines(int skipTopRows, int skipBottomRows, string startAt, string endAt)
		{
			string[] sLines = System.IO.File.ReadAllLines(sFile, eEncoding);
			ArrayList lLines = new ArrayList();
			bool bStarted = (startAt == "");
			for (int i = skipTopRows; i < sLines.Length - skipBottomRows; i++)
			{
				if (!bStarted)
				{
					bStarted = sLines[i].Contains(startAt);
					continue;
				}
				if (endAt != "" && sLines[i].Contains(endAt)) break;
				if (sLines[i].Length > 0) lLines.Add(sLines[i]);
			}
			return lLines;
		}

		/// <summary>
		/// Splits on the delimiter; a field that begins with the text qualifier runs to its closing
		/// qualifier, a doubled qualifier inside it standing for one.
		/// </summary>
		private ArrayList splitLine(string sLine, string sDelimiter, string sQualifier)
		{
			ArrayList lFields = new ArrayList();
			int iPos = 0;
			while (true)
			{
				StringBuilder sb = new StringBuilder();
				if (sQualifier.Length > 0 && String.CompareOrdinal(sLine, iPos, sQualifier, 0, sQualifier.Length) == 0)
				{
					iPos += sQualifier.Length;
					while (iPos < sLine.Length)
					{
						if (String.CompareOrdinal(sLine, iPos, sQualifier, 0, sQualifier.Length) != 0)
							sb.Append(sLine[iPos++]);
						else if (String.CompareOrdinal(sLine, iPos + sQualifier.Length, sQualifier, 0, sQualifier.Length) == 0)
						{
							sb.Append(sQualifier);
							iPos += 2 * sQualifier.Length;
						}
						else
						{
							iPos += sQualifier.Length;
							break;
						}
					}
				}
				int iEnd = sLine.IndexOf(sDelimiter, iPos, StringComparison.Ordinal);
				if (iEnd < 0) iEnd = sLine.Length;
				sb.Append(sLine, iPos, iEnd - iPos);
				lFields.Add(sb.ToString());
				if (iEnd >= sLine.Length) return lFields;
				iPos = iEnd + sDelimiter.Length;
			}
		}
	}
}
