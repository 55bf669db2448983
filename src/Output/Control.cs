/*
 * Runs the program from the command line: parses the arguments, shows help or command errors, then
 * logs and echoes progress. It builds a Configuration, reads the input through Grid and writes the
 * output. Messages go to a log file when one is requested and to the console in verbose mode. The
 * exit code comes from the shared ProgramReturnCode state, which each failure path sets before
 * returning.
 */
using System;
using System.IO;
using VELLERO.CommunicationGrid.Share.Output;
using VELLERO.CommunicationGrid.flx.Logic;

namespace VELLERO.CommunicationGrid.flx.Output
{
	/// <summary>
	/// contains the program Main() entry point
	/// </summary>
	internal class Control
	{
		static int Main(string[] args)
		{
			// Error text goes to standard error, while progress text goes to standard output.
			TextWriter Err = Console.Error;
			Command C;
			Logfile L;

			try
			{
				C = new Command(args);
				L = new Logfile(C.Logfile);

                Message M = new Message();

				// view the command line help file
				if (C.IsHelp || args.Length == 0)
				{
					// Help is also shown when there are no arguments, and the return code is left
					// at whatever ProgramReturnCode already holds.
					Console.WriteLine(C.HelpText);
					return ProgramReturnCode.ReturnCode;
				}

				// error check the command line
				if (C.IsError)
				{
					ProgramReturnCode.Error = ProgramReturnCode.program_return_codes_enum.pERROR;
					Err.WriteLine(C.ErrorText);
					return ProgramReturnCode.ReturnCode;
				}

				if (C.IsLogfile)
					L.LogToFile(String.Format(M.StartOfProgram, C.AssemblyNameVersion), Logfile.logtype_enum.lNORMAL);
										
				if (C.IsVerbose)
				{
					Console.WriteLine("\n" + C.AssemblyName + " v" + C.AssemblyVersion);
					Console.WriteLine(C.AssemblyCopyright + "\n");
					Console.WriteLine(String.Format(M.StartOfProgram, C.AssemblyNameVersion));
				}

                // Parameters are numbered from 1, so the loop runs from 1 up to and including
                // ParameterCount.
                if ((C.IsLogfile || C.IsVerbose) && C.IsParameter())
                {
                    // list command line parameters
                    for (int i = 1; i <= C.ParameterCount; i++)
                    {
                        if (C.IsLogfile)
                            L.LogToFile(String.Format(M.ListParameter, C.Parameter(i), C.Value(i)), Logfile.logtype_enum.lNORMAL);
                        if (C.IsVerbose)
                            Console.WriteLine(String.Format(M.ListParameter, C.Parameter(i), C.Value(i)));
                    }
                }
				
				// The output message below is logged before config.IsError is checked, so it
				// appears even when the configuration is invalid.
				Configuration config = new Configuration(C);

				if (C.IsLogfile)
					L.LogToFile(String.Format(M.CreatingOutputFile,config.Output,C.Config), Logfile.logtype_enum.lNORMAL);
				if (C.IsVerbose)
					Console.WriteLine(String.Format(M.CreatingOutputFile,config.Output,C.Config));

				if (config.IsError)
				{
					ProgramReturnCode.Error = ProgramReturnCode.program_return_codes_enum.pERROR;
					Err.WriteLine(config.ErrorText);

					Err.WriteLine(M.FileCreationError);

					if (C.IsLogfile)
					{
						L.LogToFile(config.ErrorText, Logfile.logtype_enum.lERROR);
						L.LogToFile(M.FileCreationError, Logfile.logtype_enum.lERROR);
					}

					return ProgramReturnCode.ReturnCode;
				}

				Grid DataGrid = new Grid(config);

				if (C.IsLogfile)
					L.LogToFile(M.ReadGrid, Logfile.logtype_enum.lNORMAL);
				if (C.IsVerbose)
					Console.WriteLine(M.ReadGrid);

				// A false result means the input was empty or another error occurred. Empty input
				// sets pWARN, and anything else sets pFATAL.
				if (DataGrid.Read())
				{
					if (C.IsLogfile)
						L.LogToFile(M.WriteGrid, Logfile.logtype_enum.lNORMAL);
					if (C.IsVerbose)
						Console.WriteLine(M.WriteGrid);
					
					// Exceptions from Write fall through to the outer catch, which sets the fatal
					// return code.
					DataGrid.Write();

				}
				else
				{
					// either error or empty file condition
					if (DataGrid.IsEmpty)
						ProgramReturnCode.Error = ProgramReturnCode.program_return_codes_enum.pWARN;
					else
						ProgramReturnCode.Error = ProgramReturnCode.program_return_codes_enum.pFATAL;

					if (C.IsLogfile)
					{
						L.LogToFile(DataGrid.ErrorText, Logfile.logtype_enum.lERROR);
						L.LogToFile(M.FileCreationError, Logfile.logtype_enum.lERROR);
					}
					if (C.IsVerbose)
					{
						Err.WriteLine(DataGrid.ErrorText);
						Err.WriteLine(M.FileCreationError);
					}

					return ProgramReturnCode.ReturnCode;
				}

				if (C.IsLogfile)
					L.LogToFile(String.Format(M.EndOfProgram, C.AssemblyNameVersion), Logfile.logtype_enum.lNORMAL);				
				if (C.IsVerbose)
					Console.WriteLine(String.Format(M.EndOfProgram, C.AssemblyNameVersion));
			}
			catch (Exception E) 
			{
                // C and L may be unassigned if Command or Logfile threw, so both are rebuilt here.
                // Any failure while rebuilding is swallowed so the fatal return code is still set.
                try
                {
                    // logging if available
                    C = new Command(args);
                    L = new Logfile(C.Logfile);

                    if (C.IsVerbose)
                        Err.WriteLine(E.Message);
                    if (C.IsLogfile)
                        L.LogToFile(E.Message, Logfile.logtype_enum.lERROR);
                }
                catch
                {
                    // no logging available
                }
                // exit program
				ProgramReturnCode.Error = ProgramReturnCode.program_return_codes_enum.pFATAL;
				return ProgramReturnCode.ReturnCode;				
			}
			// On success this returns whatever ProgramReturnCode holds, because no path above sets
			// it on this route.
			return ProgramReturnCode.ReturnCode;
		}
	}
}
