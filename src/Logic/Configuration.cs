/*
 * Loads the settings for a conversion run from an XML configuration file, with input, output and
 * stylesheet given on the command line taking precedence over the file. The constructor walks the
 * XML element by element and fills value/flag field pairs, a column table and a constants table.
 * It then runs validate to check required settings. Any problem sets one error code plus up to
 * three detail strings, which ErrorText later turns into a message. Callers must check IsError
 * before using the read-only properties.
 */
using System;
using System.Collections;
using System.Xml;
using File = VELLERO.CommunicationGrid.Share.Data.File;


namespace VELLERO.CommunicationGrid.flx.Logic
{
	class Configuration
	{

		// =======================================================
		// The configuration
		// =======================================================

		private const string TAG_CONFIG = "configuration";
		private const string TAG_INPUT = "input";
		private const string TAG_OUTPUT = "output";
		private const string TAG_STYLESHEET = "stylesheet";
		private const string TAG_DATASET = "dataset";
		private const string TAG_TABLE = "table";
		private const string TAG_COLUMN = "column";
		private const string TAG_CONSTANT = "constant";

		private const string ATT_NAME = "name";
		private const string ATT_VALUE = "value";
		private const string ATT_ENCODING = "encoding";
		private const string ATT_DELIMITER = "delimiter";
		private const string ATT_TEXTQUALIFIER = "textqualifier";
		private const string ATT_SKIPTOPROWS = "skiptoprows";
		private const string ATT_SKIPBOTTOMROWS= "skipbottomrows";
		private const string ATT_TYPE = "type";
		private const string ATT_STARTAT = "startat";
		private const string ATT_ENDAT = "endat";
		private const string ATT_POSITION = "position";
		private const string ATT_POSITIONSTART = "positionstart";
		private const string ATT_POSITIONEND = "positionend";

		private const string VAL_TAB = "tab";
		private const string VAL_SEMICOLON = "semicolon";
		private const string VAL_COMMA = "comma";
		private const string VAL_DOUBLE_QUOTE = "double-quote";
		private const string VAL_SINGLE_QUOTE = "single-quote";
		private const string VAL_FIXED = "fixed";
		private const string VAL_DELIMITED = "delimited";

		/// <summary>
		/// Keyed by a running integer from iColumnKey (1, 2, 3…) in document order, with each value
		/// a ConfigColumn; the constants table is keyed by constant name.
		/// </summary>
		private Hashtable hColumns = new Hashtable();
		private Hashtable hConstants = new Hashtable();


		// =======================================================
		// Configuration helpers
		// =======================================================

		// Current tag
		private enum tag_enum
		{
			tStylesheet,
			tInput,
			tOutput,
			tColumn,
			tConstant,
			tDataset,
			tTable,
			tUnknown
		};
		/// <summary>
		/// Assigned as each element is read; nothing shown here reads it back.
		/// </summary>
		private tag_enum eCurrentTag = tag_enum.tUnknown;

		// Configuration errors
		private enum conf_error_enum
		{
			cNo_Error,
			cMissing_Input,
			cMissing_Input_File,
			cMissing_Delimiter,
			cMissing_Output,
			cMissing_Stylesheet,
			cMissing_Dataset,
			cMissing_Table,
			cMissing_Columns,
			cMissing_Column_Name,
			cMissing_StartPosition,
			cMissing_EndPosition,
			cInvalid_Tag,
			cInvalid_Attribute,
			cInvalid_Value
		};
		/// <summary>
		/// Holds only the first problem found, because every error path either returns at once or
		/// is the last validation step reached.
		/// </summary>
		private conf_error_enum eError = conf_error_enum.cNo_Error;
		private bool bError = false;
		/// <summary>
		/// Slot 0 holds the offending attribute (or the tag, for an unknown element), slot 1 the
		/// element name and slot 2 the rejected value; ErrorText reads only the slots its error
		/// code needs.
		/// </summary>
		private string[] sErrorPart = new string [4];

		// Config in
		private string sInput = "";
		/// <summary>
		/// Each setting pairs a value with a flag that becomes true only when the trimmed value is
		/// non-empty, so an attribute written as name="  " leaves the setting counted as missing.
		/// </summary>
		private bool bInput = false;

		// Config input encoding
		private string sInputEncoding = "";
		private bool bInputEncoding = false;

		// Config delimiter
		private string sDelimiter = "";
		private bool bDelimiter = false;

		// Config text-qualifier
		private string sTextQualifier = "";
		private bool bTextQualifier = false;

		// Config skip top-rows
		private int iSkipTopRows = 0;
		private bool bSkipTopRows = false;

		// Config skip bottom-rows
		private int iSkipBottomRows = 0;
		private bool bSkipBottomRows = false;

		// Config type
		public enum file_type_enum
		{
			fDelimited,
			fFixed
		};
		/// <summary>
		/// Defaults to delimited when the input element has no type attribute.
		/// </summary>
		private file_type_enum eType = file_type_enum.fDelimited;

		// Config start-at
		private string sStartAt = "";
		private bool bStartAt = false;

		// Config end-at
		private string sEndAt = "";
		private bool bEndAt = false;


		// Config out
		private string sOutput = "";
		private bool bOutput = false;

		// Config output encoding
		private string sOutputEncoding = "";
		private bool bOutputEncoding = false;

		// Config stylesheet
		private string sStylesheet = "";
		private bool bStylesheet = false;

		// Config dataset
		private string sDataset = "";
		private bool bDataset = false;

		// Config table
		private string sTable = "";
		private bool bTable = false;

		// Config column
		private int iColumnKey = 0;



		// =======================================================
		// Private functions
		// =======================================================

		// Check required
		private void validate()
		{
			// Checks run in a fixed order and the first failure returns, so an input that is both
			// missing and lacking a delimiter reports only the missing input.
			if (!IsInput)
			{
				// Input missing
				bError = true;
				eError = conf_error_enum.cMissing_Input;
				return;
			}

			// A delimiter is required only for delimited files; fixed-width files instead need
			// positions, which are checked at the end.
			if ((!IsDelimiter)&&(FileType != file_type_enum.fFixed))
			{
				// Type delimited and input-delimiter missing
				bError = true;
				eError = conf_error_enum.cMissing_Delimiter;
				return;
			}

			// Existence is checked only after the path is known to be set, so the "file not found"
			// message always has a real path to show.
			if (!(File.Exists(sInput)))
			{
				// Input file not found
				bError = true;
				eError = conf_error_enum.cMissing_Input_File;
				return;
			}

			if (!IsOutput)
			{
				// Output missing
				bError = true;
				eError = conf_error_enum.cMissing_Output;
				return;
			}

			// The stylesheet is optional; its file is checked only when one was given on the
			// command line or in the XML.
			if (IsStylesheet)
			{
				// Stylesheet file missing
				if (!(File.Exists(sStylesheet)))
				{
					bError = true;
					eError = conf_error_enum.cMissing_Stylesheet;
					return;
				}
			}

			if (!IsDataset)
			{
				// Missing required dataset-name
				bError = true;
				eError = conf_error_enum.cMissing_Dataset;
				return;
			}

			if (!IsTable)
			{
				// Missing required table-name
				bError = true;
				eError = conf_error_enum.cMissing_Table;
				return;
			}

			// Columns
			if (!IsColumn)
			{
				// Missing required columns
				bError = true;
				eError = conf_error_enum.cMissing_Columns;
				return;
			}

			// Check for missing column-name
			ConfigColumn cc;
			// Every column is checked for a name before any positions are checked, so a nameless
			// column is reported ahead of a missing position.
			foreach (object o in hColumns.Values)
			{
				cc = (ConfigColumn)o;
				if (! cc.IsName)
				{
					bError = true;
					eError = conf_error_enum.cMissing_Column_Name;
					return;
				}
			}

			// Positions required?
			if (FileType == file_type_enum.fFixed)
			{
				// For fixed-width input each column needs both a start and an end; the single
				// position attribute is not required here.
				foreach (object o in hColumns.Values)
				{
					cc = (ConfigColumn)o;
					if (! cc.IsPositionStart)
					{
						bError = true;
						eError = conf_error_enum.cMissing_StartPosition;
						return;
					}
					if (! cc.IsPositionEnd)
					{
						bError = true;
						eError = conf_error_enum.cMissing_EndPosition;
						return;
					}
				}
			}
		}



		// =======================================================
		// Constructor
		// =======================================================

		public Configuration(Command cmd)
		{
			string sTag="";
			string sAtt="";
			XmlTextReader x = null;
			// Parse the xml
			try
			{
				// Input,  Output and Stylesheet override configuration file
				if (cmd.IsInput)
				{
					sInput = cmd.Input;
					bInput = true;
				}
				else
					bInput = false;
				if (cmd.IsOutput)
				{
					sOutput = cmd.Output;
					bOutput = true;
				}
				else
					bOutput = false;
				if (cmd.IsStylesheet)
				{
					sStylesheet = cmd.Stylesheet;
					bStylesheet = true;
				}
				else
					bStylesheet = false;

				// Start walking through the xml structure
				x = new XmlTextReader(cmd.Config);
				// With no resolver, external entities and DTDs referenced by the configuration are
				// not fetched.
				x.XmlResolver = null;
				while (x.Read())
				{
					switch (x.NodeType)
					{
						// Element
						case XmlNodeType.Element:
							sTag = x.Name;
							// Element and attribute names are lowercased before matching, so
							// "Input" and "INPUT" are treated the same.
							switch(sTag.ToLower())
							{
								// The root element carries no settings and any attributes on it
								// are ignored.
								case TAG_CONFIG:
									eCurrentTag = tag_enum.tUnknown;
									break;

								case TAG_DATASET:
									eCurrentTag = tag_enum.tDataset;
									while(x.MoveToNextAttribute())
									{
										sAtt = x.Name.ToLower();
										switch(sAtt)
										{
											case ATT_NAME:
												// A repeated dataset or table element overwrites the
												// earlier name, unlike input, output and stylesheet,
												// which keep the first non-empty value.
												sDataset = x.Value.Trim();
												if (sDataset.Length>0) bDataset=true;
												break;

											default:
												// Invalid dataset attribute
												bError=true;
												eError=conf_error_enum.cInvalid_Attribute;
												sErrorPart[0]=sAtt;
												sErrorPart[1]=sTag;
												// Returning from inside the try still closes the
												// reader in finally, but it skips validate, so this
												// parse error is the one reported.
												return;
										}
									}
									break;

								case TAG_TABLE:
									eCurrentTag = tag_enum.tTable;
									while(x.MoveToNextAttribute())
									{
										sAtt = x.Name.ToLower();
										switch(sAtt)
										{
											case ATT_NAME:
												sTable = x.Value.Trim();
												if (sTable.Length>0) bTable=true;
												break;

											default:
												// Invalid table attribute
												bError=true;
												eError=conf_error_enum.cInvalid_Attribute;
												sErrorPart[0]=sAtt;
												sErrorPart[1]=sTag;
												return;
										}
									}
									break;

								case TAG_STYLESHEET:
									eCurrentTag = tag_enum.tStylesheet;
									while(x.MoveToNextAttribute())
									{
										sAtt = x.Name.ToLower();
										switch(sAtt)
										{
											case ATT_NAME:
												if (!bStylesheet)
												{
													sStylesheet = x.Value.Trim();
													if (sStylesheet.Length>0) bStylesheet=true;
												}
												break;

											default:
												// Invalid stylesheet attribute
												bError=true;
												eError=conf_error_enum.cInvalid_Attribute;
												sErrorPart[0]=sAtt;
												sErrorPart[1]=sTag;
												return;
										}
									}
									break;

								case TAG_OUTPUT:
									eCurrentTag = tag_enum.tOutput;
									while(x.MoveToNextAttribute())
									{
										sAtt = x.Name.ToLower();
										switch(sAtt)
										{
											case ATT_NAME:
												if (!bOutput)
												{
													sOutput = x.Value.Trim();
													if (sOutput.Length>0) bOutput=true;
												}
												break;

											case ATT_ENCODING:
												// Encodings are stored as given text; nothing here
												// checks that they name a real encoding.
												sOutputEncoding = x.Value.Trim();
												if (sOutputEncoding.Length>0) bOutputEncoding=true;
												break;

											default:
												// Invalid output attribute
												bError=true;
												eError=conf_error_enum.cInvalid_Attribute;
												sErrorPart[0]=sAtt;
												sErrorPart[1]=sTag;
												return;
										}
									}
									break;

								case TAG_INPUT:
									eCurrentTag = tag_enum.tInput;
									while(x.MoveToNextAttribute())
									{
										sAtt = x.Name.ToLower();
										switch(sAtt)
										{
											case ATT_NAME:
												if (!bInput)
												{
													sInput = x.Value.Trim();
													if (sInput.Length>0) bInput=true;
												}
												break;

											case ATT_ENCODING:
												sInputEncoding = x.Value.Trim();
												if (sInputEncoding.Length>0) bInputEncoding=true;
												break;

											case ATT_DELIMITER:
												// The keywords tab, semicolon and comma map to their
												// characters; any other text is used as the
												// delimiter after being trimmed and lowercased, so
												// delimiter="|" gives "|".
												string specDelimiter = x.Value.Trim().ToLower();
												switch (specDelimiter)
												{
													case VAL_TAB:
														sDelimiter = "\t";
														break;
													case VAL_SEMICOLON:
														sDelimiter = ";";
														break;
													case VAL_COMMA:
														sDelimiter = ",";
														break;
													default:
														sDelimiter = specDelimiter;
														break;
												}
												if (sDelimiter.Length>0) bDelimiter=true;
												break;

											case ATT_TEXTQUALIFIER:
												// Works like the delimiter: double-quote and
												// single-quote map to the quote characters, and
												// other text is used lowercased.
												string specTextQualifier = x.Value.Trim().ToLower();
												switch (specTextQualifier)
												{
													case VAL_DOUBLE_QUOTE:
														sTextQualifier = "\"";
														break;
													case VAL_SINGLE_QUOTE:
														sTextQualifier = "'";
														break;
													default:
														sTextQualifier = specTextQualifier;
														break;
												}
												if (sTextQualifier.Length>0) bTextQualifier=true;
												break;

											case ATT_SKIPTOPROWS:
												string swSkipTopRows = x.Value.Trim();
												try
												{
													// A non-numeric value makes Convert throw, and
													// values below 1 are thrown on purpose, so both land
													// in the same invalid-value error; skiptoprows="0"
													// is rejected, while leaving the attribute out means
													// no rows are skipped.
													iSkipTopRows = Convert.ToInt32(swSkipTopRows);
													if (iSkipTopRows<1) throw new Exception();
													bSkipTopRows = true;
												}
												catch
												{
													bError=true;
													eError=conf_error_enum.cInvalid_Value;
													sErrorPart[0]=sAtt;
													sErrorPart[1]=sTag;
													sErrorPart[2]=swSkipTopRows;
													return;
												}
												break;

											case ATT_SKIPBOTTOMROWS:
												string swSkipBottomRows = x.Value.Trim();
												try
												{
													iSkipBottomRows = Convert.ToInt32(swSkipBottomRows);
													if (iSkipBottomRows<1) throw new Exception();
													bSkipBottomRows = true;
												}
												catch
												{
													bError=true;
													eError=conf_error_enum.cInvalid_Value;
													sErrorPart[0]=sAtt;
													sErrorPart[1]=sTag;
													sErrorPart[2]=swSkipBottomRows;
													return;
												}
												break;

											case ATT_TYPE:
												// Only "fixed" and "delimited" (in any case) are
												// accepted; any other text stops parsing with an
												// invalid-value error carrying the trimmed original.
												switch (x.Value.Trim().ToLower())
												{
													case VAL_FIXED:
														eType = file_type_enum.fFixed;
														break;
													case VAL_DELIMITED:
														eType = file_type_enum.fDelimited;
														break;
													default:
														bError=true;
														eError=conf_error_enum.cInvalid_Value;
														sErrorPart[0]=sAtt;
														sErrorPart[1]=sTag;
														sErrorPart[2]=x.Value.Trim();
														return;
												}
												break;

											case ATT_STARTAT:
												// Stored as free text; this class does not interpret
												// the start and end markers.
												sStartAt = x.Value.Trim();
												if (sStartAt.Length>0) bStartAt=true;
												break;

											case ATT_ENDAT:
												sEndAt = x.Value.Trim();
												if (sEndAt.Length>0) bEndAt=true;
												break;


											default:
												// Invalid input attribute
												bError=true;
												eError=conf_error_enum.cInvalid_Attribute;
												sErrorPart[0]=sAtt;
												sErrorPart[1]=sTag;
												return;
										}
									}
									break;

								case TAG_COLUMN:
									eCurrentTag = tag_enum.tColumn;
									// Determine column object
									ConfigColumn cc = new ConfigColumn();
									iColumnKey++;
									// Get column attributes
									while(x.MoveToNextAttribute())
									{
										sAtt = x.Name.ToLower();
										switch(sAtt)
										{
											case ATT_NAME:
												cc.Name = x.Value.Trim();
												if (cc.Name.Length>0) cc.IsName = true;
												break;

											case ATT_POSITION:
												string swPosition = x.Value.Trim();
												try
												{
													// Like the other numeric attributes, a position must
													// be an integer of at least 1; position="0" or
													// position="abc" both give an invalid-value error.
													cc.Position = Convert.ToInt32(swPosition);
													if (cc.Position<1) throw new Exception();
													cc.IsPosition = true;
												}
												catch
												{
													bError=true;
													eError=conf_error_enum.cInvalid_Value;
													sErrorPart[0]=sAtt;
													sErrorPart[1]=sTag;
													sErrorPart[2]=swPosition;
													return;
												}
												break;

											case ATT_POSITIONSTART:
												string swPositionStart
													= x.Value.Trim();
												try
												{
													cc.PositionStart
														= Convert.ToInt32(
														swPositionStart);
													if (cc.PositionStart<1)
														throw new Exception();
													cc.IsPositionStart = true;
												}
												catch
												{
													bError=true;
													eError=conf_error_enum
														.cInvalid_Value;
													sErrorPart[0]=sAtt;
													sErrorPart[1]=sTag;
													sErrorPart[2]=
														swPositionStart;
													return;
												}
												break;

											case ATT_POSITIONEND:
												string swPositionEnd
													= x.Value.Trim();
												try
												{
													cc.PositionEnd
														= Convert.ToInt32(
														swPositionEnd);
													if (cc.PositionEnd<1)
														throw new Exception();
													cc.IsPositionEnd = true;
												}
												catch
												{
													bError=true;
													eError=conf_error_enum
														.cInvalid_Value;
													sErrorPart[0]=sAtt;
													sErrorPart[1]=sTag;
													sErrorPart[2]=
														swPositionEnd;
													return;
												}
												break;

											default:
												// Invalid column attribute
												bError=true;
												eError
													=conf_error_enum
													.cInvalid_Attribute;
												sErrorPart[0]=sAtt;
												sErrorPart[1]=sTag;
												return;
										}
									}
									// Add to columns collection
									hColumns.Add(iColumnKey, cc);
									break;

								case TAG_CONSTANT:
									eCurrentTag = tag_enum.tConstant;
									// These locals reset for each constant element, so a missing
									// name or value from one constant cannot carry over to the
									// next.
									string constantVarName="";
									bool constantVarNameDefined=false;
									string constantVarValue="";
									bool constantVarValueDefined=false;
									while(x.MoveToNextAttribute())
									{
										sAtt = x.Name.ToLower();
										switch(sAtt)
										{
											case ATT_NAME:
												constantVarName = x.Value.Trim();
												if (constantVarName.Length>0) constantVarNameDefined=true;
												break;

											case ATT_VALUE:
												constantVarValue = x.Value.Trim();
												if (constantVarValue.Length>0) constantVarValueDefined=true;
												break;
											default:
												// Invalid constant attribute
												bError=true;
												eError=conf_error_enum.cInvalid_Attribute;
												sErrorPart[0]=sAtt;
												sErrorPart[1]=sTag;
												return;
										}
									}
									try
									{
										// A constant is stored only when both name and value are
										// non-empty; otherwise it is dropped without an error.
										if (constantVarNameDefined && constantVarValueDefined)
										{
											// substitute possible {parameter} with the correct value
											try
											{
												// Parameters are numbered from 1 to ParameterCount;
												// each occurrence of "{name}" in the value is
												// replaced by that parameter's value. For example,
												// with parameter 1 named "day" set to "07", the
												// value "log_{day}.txt" becomes "log_07.txt".
												for (int i=1; i<=cmd.ParameterCount; i++)
												{
													constantVarValue=constantVarValue.Replace("{"+cmd.Parameter(i)+"}",cmd.Value(i));
												}
											}
											catch
											{
												// Undefined parameters are left "as is"
											}
											// Hashtable.Add throws on a name already present, and
											// the outer catch swallows that, so the first constant
											// with a given name wins.
											hConstants.Add(constantVarName,constantVarValue);
										}
									}
									catch
									{
										// ignore duplicate constant names
									}
									break;

								default:
									// Any element not listed above stops parsing; the unknown tag
									// name goes in slot 0 for the message.
									eCurrentTag = tag_enum.tUnknown;
									bError = true;
									eError = conf_error_enum.cInvalid_Tag;
									sErrorPart[0] = sTag;
									return;
							}
							break;

						case XmlNodeType.Text:
							break;

						case XmlNodeType.CDATA:
							break;

						case XmlNodeType.EndElement:
							// End tags, text, CDATA and other node types carry no settings and are
							// passed over.
							sTag = x.Name;
							break;

						case XmlNodeType.Attribute:
							break;
					}
				}
			}
			catch (Exception e)
			{
				// Any exception during reading, including malformed XML or an unreadable file, is
				// re-raised as a plain Exception carrying only the original message, not the
				// original exception type.
				throw new Exception(e.Message);
			}
			finally
			{
				// Closes the configuration file on every path, early returns included.
				if (x != null) x.Close();
			}

			// Check required
			validate();
		}

		// =======================================================
		// Error
		// =======================================================

		public bool IsError
		{
			get
			{
				return bError;
			}
		}
		public string ErrorText
		{
			get
			{
				// Messages come from the localized text table; the file-not-found and stylesheet
				// cases fill in the current path, and the invalid-tag, invalid-attribute and
				// invalid-value cases fill in the parts stored in sErrorPart.
				switch(eError)
				{
					case conf_error_enum.cMissing_Input:
						return Data.LocalMsgText
							.err_flx_missing_input_file;
					case conf_error_enum.cMissing_Input_File:
						return string.Format(Data.LocalMsgText
							.err_flx_input_file_not_exist, Input);
					case conf_error_enum.cMissing_Delimiter:
						return Data.LocalMsgText
							.err_flx_missing_delimiter;
					case conf_error_enum.cMissing_StartPosition:
						return Data.LocalMsgText
							.err_flx_missing_start_position;
					case conf_error_enum.cMissing_EndPosition:
						return Data.LocalMsgText
							.err_flx_missing_end_position;
					case conf_error_enum.cMissing_Output:
						return Data.LocalMsgText
							.err_flx_missing_output_file;
					case conf_error_enum.cMissing_Stylesheet:
						return string.Format(Data.LocalMsgText
							.err_flx_stylesheet_not_exist, Stylesheet);
					case conf_error_enum.cMissing_Dataset:
						return Data.LocalMsgText
							.err_flx_missing_dataset_name;
					case conf_error_enum.cMissing_Table:
						return Data.LocalMsgText
							.err_flx_missing_table_name;
					case conf_error_enum.cMissing_Columns:
						return Data.LocalMsgText
							.err_flx_missing_columns;
					case conf_error_enum.cMissing_Column_Name:
						return Data.LocalMsgText
							.err_flx_missing_column_name;
					case conf_error_enum.cInvalid_Tag:
						return string.Format(Data.LocalMsgText
							.err_flx_invalid_xml_tag, sErrorPart[0]);
					case conf_error_enum.cInvalid_Attribute:
						return string.Format(Data.LocalMsgText
							.err_flx_invalid_xml_attribute,
							sErrorPart[0],sErrorPart[1]);
					case conf_error_enum.cInvalid_Value:
						return string.Format(Data.LocalMsgText
							.err_flx_invalid_value,
							sErrorPart[0],sErrorPart[1],sErrorPart[2]);
					default:
						// Reached for cNo_Error, so with no error this returns an empty string.
						return "";
				}
			}
		}


		// =======================================================
		// Columns
		// =======================================================

		public bool IsColumn
		{
			// Also used by validate, which needs at least one column element.
			get { return (hColumns.Count > 0)? true : false; }
		}
		public Hashtable Columns
		{
			// Returns the live table, not a copy, so changes made by a caller are seen by this
			// object.
			get { return hColumns; }
		}


		// =======================================================
		// Constants
		// =======================================================

		public bool IsConstant
		{
			get { return (hConstants.Count > 0)? true : false; }
		}
		public Hashtable Constants
		{
			// Values here already have command parameters substituted.
			get { return hConstants; }
		}


		// =======================================================
		// Input
		// =======================================================

		public bool IsInput
		{
			get { return bInput; }
		}
		public string Input
		{
			get { return sInput; }
		}

		public bool IsInputEncoding
		{
			get { return bInputEncoding; }
		}
		public string InputEncoding
		{
			get { return sInputEncoding; }
		}

		public bool IsDelimiter
		{
			get { return bDelimiter; }
		}
		public string Delimiter
		{
			get { return sDelimiter; }
		}

		public bool IsTextQualifier
		{
			get { return bTextQualifier; }
		}
		public string TextQualifier
		{
			get { return sTextQualifier; }
		}

		public bool IsSkipTopRows
		{
			get { return bSkipTopRows; }
		}
		/// <summary>
		/// Zero means no rows are skipped; when IsSkipTopRows is true the value is at least 1.
		/// </summary>
		public int SkipTopRows
		{
			get { return iSkipTopRows; }
		}

		public bool IsSkipBottomRows
		{
			get { return bSkipBottomRows; }
		}
		public int SkipBottomRows
		{
			get { return iSkipBottomRows; }
		}

		/// <summary>
		/// Fixed means columns are read by start/end positions, delimited means by the delimiter;
		/// validate requires positions for fixed and a delimiter for delimited.
		/// </summary>
		public file_type_enum FileType
		{
			get { return eType; }
		}

		public bool IsStartAt
		{
			get { return bStartAt; }
		}
		public string StartAt
		{
			get { return sStartAt; }
		}

		public bool IsEndAt
		{
			get { return bEndAt; }
		}
		public string EndAt
		{
			get { return sEndAt; }
		}


		// =======================================================
		// Output
		// =======================================================

		public bool IsOutput
		{
			get { return bOutput; }
		}
		/// <summary>
		/// Holds the command-line output when one was given, otherwise the first non-empty output
		/// name from the XML.
		/// </summary>
		public string Output
		{
			get { return sOutput; }
		}

		public bool IsOutputEncoding
		{
			get { return bOutputEncoding; }
		}
		public string OutputEncoding
		{
			get { return sOutputEncoding; }
		}

		public bool IsStylesheet
		{
			get { return bStylesheet; }
		}
		/// <summary>
		/// When set, the file existed at validation time; when IsStylesheet is false, no stylesheet
		/// was given and the path was not checked.
		/// </summary>
		public string Stylesheet
		{
			get { return sStylesheet; }
		}

		public bool IsDataset
		{
			get { return bDataset; }
		}
		public string Dataset
		{
			get { return sDataset; }
		}

		public bool IsTable
		{
			get { return bTable; }
		}
		/// <summary>
		/// validate requires both table and dataset names, so in a configuration without errors
		/// both are non-empty.
		/// </summary>
		public string Table
		{
			get { return sTable; }
		}
	}
}
