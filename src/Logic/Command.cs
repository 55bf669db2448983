/*
 * Parses and checks the command line of a tool driven by an XML configuration file, with optional
 * input, output, stylesheet and log file names and numbered parameter/value pairs. The base class
 * fills dSwitches from the arguments using the switch list given here. The constructor then finds
 * the highest parameter number, validates the switches, replaces each "@Name(args)" value with the
 * result of a function loaded from an assembly, puts values in place of "{parameter}"
 * placeholders, and checks that the input file exists. Any failed step sets bError and records a
 * reason in eError, which ErrorText turns into a localized message.
 */
using System;

namespace VELLERO.CommunicationGrid.flx.Logic
{
    class Command : VELLERO.CommunicationGrid.Share.Logic.Command
    {
        private const string CMD_SWITCH_CNF_S = "-c";
        private const string CMD_SWITCH_CNF_L = "--config";
        private const string CMD_SWITCH_INP_S = "-i";
        private const string CMD_SWITCH_INP_L = "--input";
        private const string CMD_SWITCH_OUT_S = "-o";
        private const string CMD_SWITCH_OUT_L = "--output";
        private const string CMD_SWITCH_STL_S = "-s";
        private const string CMD_SWITCH_STL_L = "--stylesheet";
        /// <summary>
        /// The '#' marks a numbered switch. Lookups elsewhere trim it and append the number, so the
        /// stored keys take forms such as "-p1" or "--parameter12".
        /// </summary>
        private const string CMD_SWITCH_PRM_S = "-p#";
        private const string CMD_SWITCH_PRM_L = "--parameter#";
        private const string CMD_SWITCH_VAL_S = "-v#";
        private const string CMD_SWITCH_VAL_L = "--value#";
        private const string CMD_SWITCH_LOG_S = "-l";
        private const string CMD_SWITCH_LOG_L = "--logfile";
        private const string CMD_SWITCH_VER_S = "-v";
        private const string CMD_SWITCH_VER_L = "--verbose";
        private const string CMD_SWITCH_HLP_S = "-h";
        private const string CMD_SWITCH_HLP_L = "--help";

        /// <summary>
        /// Handed to the base constructor as the set of switches it may accept. Each option appears
        /// in both short and long form, and the getters below accept either form.
        /// </summary>
        private static string[] sSwitches = {   CMD_SWITCH_CNF_S, //"-c" 
												CMD_SWITCH_CNF_L, //"--config",
												CMD_SWITCH_INP_S, //"-i" 
												CMD_SWITCH_INP_L, //"--input",
												CMD_SWITCH_OUT_S, //"-o" 
												CMD_SWITCH_OUT_L, //"--output",
												CMD_SWITCH_STL_S, //"-s" 
												CMD_SWITCH_STL_L, //"--stylesheet",
												CMD_SWITCH_PRM_S, //"-p#" 
												CMD_SWITCH_PRM_L, //"--parameter#",
												CMD_SWITCH_VAL_S, //"-v#" 
												CMD_SWITCH_VAL_L, //"--value#",
												CMD_SWITCH_LOG_S, //"-l" 
												CMD_SWITCH_LOG_L, //"--logfile",
												CMD_SWITCH_VER_S, //"-v" 
												CMD_SWITCH_VER_L, //"--verbose",
                                                CMD_SWITCH_HLP_S, //"-h" 
												CMD_SWITCH_HLP_L }; //"--help"				

        /// <summary>
        /// Reasons for failure specific to this tool. ErrorText reads them only when the base class
        /// has not set its own iErrorNum of 1 to 3.
        /// </summary>
        enum flx_error_enum {
            fNo_Error = 0,
            fConfig_Not_Set = 1,
            fMissing_Config_Name = 2,
            fConfig_File_Not_Exist = 3,
            fMissing_Input_Name = 4,
            fInput_File_Not_Exist = 5,
            fMissing_Output_Name = 6,
            fMissing_Stylesheet_Name = 7,
            fStylesheet_Not_Exist = 8,
            fMax_Parameter_Overflow = 9,
            fMin_Parameter_Value = 10,
            fMissing_Parameter = 11,
            fMissing_Parameter_Value = 12,
            fMissing_PassUser_To_Encrypt = 13,
            fMissing_Logfile_Name = 14,
            fFunction_Call = 15
        } //0 if no error or code if error in command shell usage
        /// <summary>
        /// Holds the first failure found. Each check returns at once after setting it, so it never
        /// holds more than one reason.
        /// </summary>
        flx_error_enum eError = flx_error_enum.fNo_Error;
        /// <summary>
        /// The highest parameter number seen, not the number of parameters. For "-p1 -p3" it is 3,
        /// and validate then fails on the missing "-p2".
        /// </summary>
        int iMaxParam = 0;

        /// <summary>
        /// The order of these steps matters. setMaxParam must run first because IsParameter() and
        /// every loop read iMaxParam. Functions run before substitution, so their results are what
        /// get substituted. The input file is checked only after substitution, so the check sees
        /// the final name.
        /// </summary>
        public Command(string[] args): base(args, sSwitches) {
            // bError set by the base parse means dSwitches cannot be relied on, so none of the
            // checks below run.
            if (bError) return;

            if (!setMaxParam()) { bError = true; return; }

            if (!validate()) { bError = true; return; }

            if (!runFunctions()) { bError = true; return; }

            substituteSwitches();

            if (!postvalidate()) { bError = true; return; };
        }

        public string HelpText {
            get {
                return "\n" + this.AssemblyNameVersion + "\n" + this.AssemblyDescription + "\n" + this.AssemblyCopyright + "\n\n" + this.AssemblyName +
                         "\t-c|--config Filename\n" + "\t[-i|--input Input file]\n" + "\t[-o|--output Output file]\n" + "\t[-s|--stylesheet Stylesheet]\n" + "\t[-p1..n|--parameter1..n Parameter]\n" + "\t[-v1..n|--value1..n Value]\n" +
                         "\t[-l|--logfile Logfile]\n" + "\t[-v|--verbose] [-h|--help]\n\n" +

                         "\tFilename:\tXML Configuration File to use.\n" +
                         "\tInput file:\tInput file name to use.\n" +
                         "\tOutput file:\tOutput file name to use.\n" +
                         "\tStylesheet:\tXSL Stylesheet to use.\n" +
                         "\tParameter:\tParameter to substitute\n\t\t\tUse {Parameter} in Configuration file and command line.\n" +
                         "\tValue:\t\tValue to substitute.\n\t\t\tUse -p1 with -v1, -p2 with -v2 and so on.\n" +
                         "\tLogfile:\tLogfile to log to.\n\n" +
                         "\t--verbose:\tOutput additional information to stdout and stderr.\n" +
                         "\t--help:\t\tDisplay this help information.\n";
            }
        }

        public string AssemblyNameVersion { get { return AssemblyName + " v" + AssemblyVersion; } }
        /// <summary>
        /// GetExecutingAssembly is the assembly that contains this class, so the name and the other
        /// attributes describe this program.
        /// </summary>
        public string AssemblyName {
            get {
                System.Reflection.Assembly a = System.Reflection.Assembly.GetExecutingAssembly();
                return a.GetName().Name;
            }
        }

        public string AssemblyVersion {
            get {
                System.Reflection.Assembly a = System.Reflection.Assembly.GetExecutingAssembly();
                return a.GetName().Version.ToString();
            }
        }

        public string AssemblyCopyright {
            get {
                System.Reflection.Assembly a = System.Reflection.Assembly.GetExecutingAssembly();
                System.Reflection.AssemblyCopyrightAttribute c = (System.Reflection.AssemblyCopyrightAttribute)System.Attribute.GetCustomAttribute(a, typeof(System.Reflection.AssemblyCopyrightAttribute));
                return c.Copyright;
            }
        }
        public string AssemblyDescription {
            get {
                System.Reflection.Assembly a = System.Reflection.Assembly.GetExecutingAssembly();
                System.Reflection.AssemblyDescriptionAttribute c = (System.Reflection.AssemblyDescriptionAttribute)System.Attribute.GetCustomAttribute(a, typeof(System.Reflection.AssemblyDescriptionAttribute));
                return c.Description;
            }
        }

        /// <summary>
        /// Codes 1 to 3 come from the base parse and name the offending switch through
        /// lInvalidSwitches[0]. Any other iErrorNum falls through to this tool's eError.
        /// </summary>
        public override string ErrorText {
            get {
                switch (iErrorNum) {
                    case 1: return string.Format(Data.LocalMsgText.err_shr_duplicate_switch, lInvalidSwitches[0]); break;
                    case 2: return Data.LocalMsgText.err_shr_missing_switch; break;
                    case 3: return string.Format(Data.LocalMsgText.err_shr_invalid_switch, lInvalidSwitches[0]); break;
                    default:
                        switch (eError) {
                            case flx_error_enum.fConfig_Not_Set: return Data.LocalMsgText.err_flx_config_mandatory; break;
                            case flx_error_enum.fMissing_Config_Name: return Data.LocalMsgText.err_flx_missing_config_file; break;
                            // Config is read again here, so the message shows the name the user
                            // gave.
                            case flx_error_enum.fConfig_File_Not_Exist: return string.Format(Data.LocalMsgText.err_flx_config_file_not_exist, this.Config); break;

                            case flx_error_enum.fMissing_Input_Name: return Data.LocalMsgText.err_flx_missing_input_name; break;
                            // Because postvalidate runs after substitution, this shows the input
                            // name with its placeholders already replaced.
                            case flx_error_enum.fInput_File_Not_Exist: return string.Format(Data.LocalMsgText.err_flx_input_file_not_exist, this.Input); break;

                            case flx_error_enum.fMissing_Output_Name: return Data.LocalMsgText.err_flx_missing_output_name; break;

                            case flx_error_enum.fMissing_Stylesheet_Name: return Data.LocalMsgText.err_flx_missing_stylesheet_name; break;
                            case flx_error_enum.fStylesheet_Not_Exist: return string.Format(Data.LocalMsgText.err_flx_stylesheet_not_exist, this.Stylesheet); break;

                            case flx_error_enum.fMax_Parameter_Overflow: return Data.LocalMsgText.err_flx_parameter_overflow; break;
                            case flx_error_enum.fMin_Parameter_Value: return Data.LocalMsgText.err_flx_min_parameter; break;
                            case flx_error_enum.fMissing_Parameter: return Data.LocalMsgText.err_flx_missing_parameter; break;
                            case flx_error_enum.fMissing_Parameter_Value: return Data.LocalMsgText.err_flx_missing_parameter_value; break;
                            case flx_error_enum.fMissing_PassUser_To_Encrypt: return Data.LocalMsgText.err_flx_missing_encrypt_text; break;

                            case flx_error_enum.fMissing_Logfile_Name: return Data.LocalMsgText.err_flx_missing_logfile; break;

                            case flx_error_enum.fFunction_Call: return Data.LocalMsgText.err_flx_function_call; break;
                        }
                        break;
                }
                // Reached for fNo_Error, which has no case of its own, so no error reads as an
                // empty string.
                return "";
            }
        }


        /// <summary>
        /// Presence alone counts here. A switch given with an empty value still makes this true,
        /// which is how validate can tell that a name is missing.
        /// </summary>
        public bool IsConfig { get { if (dSwitches.ContainsKey(CMD_SWITCH_CNF_S) || dSwitches.ContainsKey(CMD_SWITCH_CNF_L)) return true; else return false; } }
        /// <summary>
        /// When both forms are present, the short form wins. The substitution code writes to the
        /// same key, so this getter sees the replaced text.
        /// </summary>
        public string Config { get { if (dSwitches.ContainsKey(CMD_SWITCH_CNF_S)) return dSwitches[CMD_SWITCH_CNF_S]; else if (dSwitches.ContainsKey(CMD_SWITCH_CNF_L)) return dSwitches[CMD_SWITCH_CNF_L]; else return "";} }
        public bool IsInput { get { if (dSwitches.ContainsKey(CMD_SWITCH_INP_S) || dSwitches.ContainsKey(CMD_SWITCH_INP_L)) return true; else return false; } }
        public string Input { get { if (dSwitches.ContainsKey(CMD_SWITCH_INP_S)) return dSwitches[CMD_SWITCH_INP_S]; else if (dSwitches.ContainsKey(CMD_SWITCH_INP_L)) return dSwitches[CMD_SWITCH_INP_L]; else return ""; } }
        public bool IsOutput { get { if (dSwitches.ContainsKey(CMD_SWITCH_OUT_S) || dSwitches.ContainsKey(CMD_SWITCH_OUT_L)) return true; else return false; } }
        public string Output { get { if (dSwitches.ContainsKey(CMD_SWITCH_OUT_S)) return dSwitches[CMD_SWITCH_OUT_S]; else if (dSwitches.ContainsKey(CMD_SWITCH_OUT_L)) return dSwitches[CMD_SWITCH_OUT_L]; else return "";} }
        public bool IsStylesheet { get { if (dSwitches.ContainsKey(CMD_SWITCH_STL_S) || dSwitches.ContainsKey(CMD_SWITCH_STL_L)) return true; else return false; } }
        public string Stylesheet { get { if (dSwitches.ContainsKey(CMD_SWITCH_STL_S)) return dSwitches[CMD_SWITCH_STL_S]; else if (dSwitches.ContainsKey(CMD_SWITCH_STL_L)) return dSwitches[CMD_SWITCH_STL_L]; else return ""; } }
        public bool IsLogfile { get { if (dSwitches.ContainsKey(CMD_SWITCH_LOG_S) || dSwitches.ContainsKey(CMD_SWITCH_LOG_L)) return true; else return false; } }
        public string Logfile { get { if (dSwitches.ContainsKey(CMD_SWITCH_LOG_S)) return dSwitches[CMD_SWITCH_LOG_S]; else if (dSwitches.ContainsKey(CMD_SWITCH_LOG_L)) return dSwitches[CMD_SWITCH_LOG_L]; else return ""; } }
        public bool IsVerbose { get { if (dSwitches.ContainsKey(CMD_SWITCH_VER_S) || dSwitches.ContainsKey(CMD_SWITCH_VER_L)) return true; else return false; } }
        public bool IsHelp { get { if (dSwitches.ContainsKey(CMD_SWITCH_HLP_S) || dSwitches.ContainsKey(CMD_SWITCH_HLP_L)) return true; else return false; } }
        /// <summary>
        /// Because this is the highest parameter number, loops over 1..ParameterCount visit every
        /// number up to it, whether or not each one was given.
        /// </summary>
        public int ParameterCount { get { return iMaxParam; } }
        /// <summary>
        /// False when only "-p0" was given, since the zero does not raise iMaxParam.
        /// </summary>
        public bool IsParameter() { if (iMaxParam > 0) return true; else return false; }
        /// <summary>
        /// Builds "--parameterN" and "-pN" by removing the '#' marker and appending the number.
        /// </summary>
        public bool IsParameter(int parmnum) {
            string sLongSwitch = CMD_SWITCH_PRM_L.Trim('#') + parmnum.ToString();
            string sShortSwitch = CMD_SWITCH_PRM_S.Trim('#') + parmnum.ToString();
            if (dSwitches.ContainsKey(sLongSwitch)) return true;
            else if (dSwitches.ContainsKey(sShortSwitch)) return true;
            return false;
        }
        /// <summary>
        /// Unlike Config and the other getters, this prefers the long form when both forms are
        /// given. Returns "" when neither is present.
        /// </summary>
        public string Parameter(int parmnum) {
            string sLongSwitch = CMD_SWITCH_PRM_L.Trim('#') + parmnum.ToString();
            string sShortSwitch = CMD_SWITCH_PRM_S.Trim('#') + parmnum.ToString();
            if (dSwitches.ContainsKey(sLongSwitch)) return dSwitches[sLongSwitch];
            else if(dSwitches.ContainsKey(sShortSwitch)) return dSwitches[sShortSwitch];
            return "";
        }
        public bool IsValue(int valuenum) {
            string sLongSwitch = CMD_SWITCH_VAL_L.Trim('#') + valuenum.ToString();
            string sShortSwitch = CMD_SWITCH_VAL_S.Trim('#') + valuenum.ToString();
            if (dSwitches.ContainsKey(sLongSwitch)) return true;
            else if (dSwitches.ContainsKey(sShortSwitch)) return true;
            return false;
        }
        /// <summary>
        /// Prefers the long form, as runFunctions does when it stores a function result, so the
        /// stored result is what this returns.
        /// </summary>
        public string Value(int valuenum) {
            string sLongSwitch = CMD_SWITCH_VAL_L.Trim('#') + valuenum.ToString();
            string sShortSwitch = CMD_SWITCH_VAL_S.Trim('#') + valuenum.ToString();
            if (dSwitches.ContainsKey(sLongSwitch)) return dSwitches[sLongSwitch];
            else if (dSwitches.ContainsKey(sShortSwitch)) return dSwitches[sShortSwitch];
            return "";
        }

        /// <summary>
        /// Runs before functions and substitution, so it checks only that names are present. File
        /// existence is tested here for the config and stylesheet, which are never substituted.
        /// </summary>
        private bool validate() {
            bool bRetVal = false;
            // A help request is the only case in which the config switch may be left out.
            if(!IsConfig && !IsHelp) { eError = flx_error_enum.fConfig_Not_Set; return bRetVal; }
            if(IsConfig) {
                if(Config=="") { eError = flx_error_enum.fMissing_Config_Name; return bRetVal; }
                if(!VELLERO.CommunicationGrid.Share.Data.File.Exists(Config)) { eError = flx_error_enum.fConfig_File_Not_Exist; return bRetVal; }
            }

            // This is an else-if chain, so at most one of these four checks can fail. Each branch
            // returns, so in practice they are checked in order.
            if(IsInput && Input == "") { eError = flx_error_enum.fMissing_Input_Name; return bRetVal; }
            else if (IsOutput && this.Output == "") { eError = flx_error_enum.fMissing_Output_Name; return bRetVal; }

            else if (IsStylesheet && Stylesheet == "") { eError = flx_error_enum.fMissing_Stylesheet_Name; return bRetVal; }
            else if (IsStylesheet && !VELLERO.CommunicationGrid.Share.Data.File.Exists(Stylesheet)) { eError = flx_error_enum.fStylesheet_Not_Exist; return bRetVal; }
            // IsParameter(0) is tested separately because "-p0" alone leaves iMaxParam at 0 and
            // IsParameter() false.
            if (IsParameter() || IsParameter(0)) {
                // Numbering starts at 1, so "-p0" is rejected, also when it is the only parameter.
                if (IsParameter(0)) { eError = flx_error_enum.fMin_Parameter_Value; return bRetVal; }
                // Every number from 1 to the highest must have a non-empty parameter and a
                // non-empty value. For "-p1 a -p2 b -v1 x", the missing "-v2" gives
                // fMissing_Parameter_Value.
                for (int i = 1; i <= iMaxParam; i++) {
                    if (!IsParameter(i) || Parameter(i) == "") { eError = flx_error_enum.fMissing_Parameter; return bRetVal; }
                    if (!IsValue(i) || Value(i) == "") { eError = flx_error_enum.fMissing_Parameter_Value; return bRetVal; }
                }
            }
            if (IsLogfile && Logfile == "" ) { eError = flx_error_enum.fMissing_Logfile_Name; return bRetVal; }

            bRetVal = true;
            return bRetVal;
        }

        /// <summary>
        /// Separate from validate because the input name may hold "{parameter}" placeholders. Those
        /// only resolve in substituteSwitches, which runs between the two checks.
        /// </summary>
        private bool postvalidate() {
            bool bRetVal = false;
            if (IsInput && !VELLERO.CommunicationGrid.Share.Data.File.Exists(Input)) { eError = flx_error_enum.fInput_File_Not_Exist;return bRetVal; }
            bRetVal = true;
            return bRetVal;
        }

        /// <summary>
        /// The local iMaxParam hides the field, so the field changes only when every numbered key
        /// parses. On failure it stays 0.
        /// </summary>
        private bool setMaxParam() {
            string sLongSwitch = CMD_SWITCH_PRM_L.Trim('#');
            string sShortSwitch = CMD_SWITCH_PRM_S.Trim('#');
            int iMaxParam = 0;
            bool bRetVal = false;
            foreach (string s in dSwitches.Keys) {
                // Trimming digits from both ends turns "--parameter12" into "--parameter", so only
                // numbered parameter keys match. Value keys such as "-v1" never match.
                string sSwitch = s.Trim(new char[]{'0','1','2','3','4','5','6','7','8','9'});
                if (sSwitch == sLongSwitch || sSwitch == sShortSwitch) {
                    string sStrNum = "";
                    // Collects the trailing digits by scanning from the end. For "-p12" this
                    // yields "12".
                    for (int i = s.Length-1; i >=0; i--) {
                        if ("0123456789".IndexOf(s[i]) > -1) sStrNum = s[i] + sStrNum;
                    else break;
                    }
                    if (sStrNum.Length > 0) {
                        try {
                            int iStrNum = Convert.ToInt32(sStrNum);
                            if (iStrNum > iMaxParam) iMaxParam = iStrNum;
                        }catch {
                            eError = flx_error_enum.fMax_Parameter_Overflow;
                            return bRetVal;
                        }
                    }
                }
            }
            this.iMaxParam = iMaxParam;
            bRetVal = true;
            return bRetVal;
        }

        /// <summary>
        /// For each n from 1 upward, replaces "{ParameterN}" with ValueN in the input, output and
        /// logfile names. With "-p1 name -v1 report -o {name}.xml", the output becomes
        /// "report.xml". Later passes work on the result of earlier ones, so a value that contains
        /// a later placeholder also gets replaced.
        /// </summary>
        private void substituteSwitches() {
            if (IsParameter() && (IsInput || IsOutput || IsLogfile) ) {
                for (int n = 1; n <= iMaxParam; n++) {
                    if (IsInput) {
                        // Writes to the short key when present, matching the key that Input reads
                        // first.
                        if (dSwitches.ContainsKey(CMD_SWITCH_INP_S)) dSwitches[CMD_SWITCH_INP_S] = dSwitches[CMD_SWITCH_INP_S].Replace("{" + Parameter(n) + "}", Value(n));
                        else if (dSwitches.ContainsKey(CMD_SWITCH_INP_L)) dSwitches[CMD_SWITCH_INP_L] = dSwitches[CMD_SWITCH_INP_L].Replace("{" + Parameter(n) + "}", Value(n));
                    }
                    if (IsOutput) {
                        if (dSwitches.ContainsKey(CMD_SWITCH_OUT_S)) dSwitches[CMD_SWITCH_OUT_S] = dSwitches[CMD_SWITCH_OUT_S].Replace("{" + Parameter(n) + "}", Value(n));
                        else if (dSwitches.ContainsKey(CMD_SWITCH_OUT_L)) dSwitches[CMD_SWITCH_OUT_L] = dSwitches[CMD_SWITCH_OUT_L].Replace("{" + Parameter(n) + "}", Value(n));
                     }
                    if (IsLogfile) {
                        if (dSwitches.ContainsKey(CMD_SWITCH_LOG_S)) dSwitches[CMD_SWITCH_LOG_S] = dSwitches[CMD_SWITCH_LOG_S].Replace("{" + Parameter(n) + "}", Value(n));
                        else if (dSwitches.ContainsKey(CMD_SWITCH_LOG_L)) dSwitches[CMD_SWITCH_LOG_L] = dSwitches[CMD_SWITCH_LOG_L].Replace("{" + Parameter(n) + "}", Value(n));
                    }
                }
            }
        }

        private bool runFunctions() {
            bool bRet = false;
            if (IsParameter()) { // Run any functions in Value switches
                for (int n = 1; n <= iMaxParam; n++) {
                    string sTest = Value(n).Trim();
                    // Needs more than three characters, a leading '@', and a '(' that comes before
                    // the first ')'.
                    if (sTest.Length > 3 && sTest[0] == '@' && sTest.IndexOf('(') > -1 & sTest.IndexOf(')') > -1 && sTest.IndexOf('(') < sTest.IndexOf(')') && sTest.IndexOf('(') > sTest.IndexOf('@')) {
                        // For "@Upper('abc')" the first '(' is at index 6. Once the '@' is gone
                        // the name spans five characters, "Upper".
                        string sFuncName = sTest.Trim('@').Substring(0, sTest.IndexOf('(') - 1).Trim();
                        // Only the outermost pair, the first '(' and the last ')', is removed, so
                        // "('a'),(b)" becomes "'a'),(b".
                        string sFuncParms = sTest.Substring(sTest.IndexOf('(') + 1, sTest.LastIndexOf(')') - sTest.IndexOf('(') - 1);
                        // At most 128 arguments are kept. The loop stops at that count, and any
                        // further text is ignored.
                        string[] slParms = new string[128];
                        int iParmCount = 0;
                        int iParmInd = 0;
						// Parameter are enclosed in ''
                        if (sFuncParms.Length > 0) {
                            // iParmInd moves forward by the number of characters that
                            // recurseString consumes. For "'a', b", the quoted branch gives "a"
                            // and then eats the comma. The space is skipped, and the last branch
                            // gives "b". That leaves two arguments, "a" and "b".
                            while (iParmInd < sFuncParms.Length && iParmCount  < 128) {
                                //Quoted Empty String or Quote String
                                if (sFuncParms[iParmInd] == '\'') {
                                    iParmInd++;
                                    // Reads up to the matching quote, and iParmInd passes over the
                                    // quote. The next call then skips any text up to and including
                                    // the following comma.
                                    slParms[iParmCount] = recurseString(sFuncParms.Substring(iParmInd), '\'', ref iParmInd);
                                    recurseString(sFuncParms.Substring(iParmInd), ',', ref iParmInd);
                                    iParmCount++;
                                } else if(sFuncParms[iParmInd] == '"') {
                                    iParmInd++;
                                    slParms[iParmCount] = recurseString(sFuncParms.Substring(iParmInd), '"', ref iParmInd);
                                    recurseString(sFuncParms.Substring(iParmInd), ',', ref iParmInd);
                                    iParmCount++;
                                    //Empty Parameter!
                                } else if (sFuncParms[iParmInd] == ',') {
                                    // A bare comma yields an empty argument, so ",," gives two
                                    // empty strings.
                                    iParmInd++;
                                    slParms[iParmCount] = "";
                                    iParmCount++;
                                    // White space moving one char forward in the string
                                } else if (sFuncParms[iParmInd] == ' ') {
                                    iParmInd++;
                                //get rest of parameter
                                } else {
                                    // An unquoted argument runs to the next comma or to the end of
                                    // the text. The spaces inside it are kept.
                                    slParms[iParmCount] = recurseString(sFuncParms.Substring(iParmInd), ',', ref iParmInd);
                                    iParmCount++;
                                }
                            }
                        }
                        //prepare for returning value, always to Value
                        string sReplace = "";
                        string sLongSwitch = CMD_SWITCH_VAL_L.Trim('#') + n.ToString();
                        string sShortSwitch = CMD_SWITCH_VAL_S.Trim('#') + n.ToString();

                        //call function and get return value
                        try {
                            System.Reflection.Assembly ao;
                            try {
                                // The app setting named after the function gives the assembly
                                // path. If that load throws, the path is tried again inside the
                                // directory of the running assembly.
                                ao = System.Reflection.Assembly.LoadFrom(System.Configuration.ConfigurationManager.AppSettings[sFuncName]); 
                            } catch {
                                // A failure in this second load is not caught here. It reaches the
                                // outer catch, which marks the call as failed.
                                string sDir = VELLERO.CommunicationGrid.Share.Data.File.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                                sDir = sDir + System.IO.Path.DirectorySeparatorChar + System.Configuration.ConfigurationManager.AppSettings[sFuncName]; 
                                ao = System.Reflection.Assembly.LoadFrom(sDir);
                            }
                            Type[] ot = ao.GetTypes();
                            // The type must be VELLERO.CommunicationGrid.Function.<name> and
                            // implement IFunction. If it is absent, CreateInstance returns null
                            // and the resulting exception is caught below.
                            VELLERO.CommunicationGrid.Share.Interface.IFunction af = (VELLERO.CommunicationGrid.Share.Interface.IFunction)ao.CreateInstance("VELLERO.CommunicationGrid.Function." + sFuncName);
                            // Copies only the filled slots, so the function receives exactly
                            // iParmCount arguments.
                            string[] sParms = new string[iParmCount];
                            for (int i = 0; i < iParmCount; i++) sParms[i] = slParms[i];
                            // Any exception thrown by the function itself, or a null instance when
                            // the type is absent, lands in the catch below.
                            sReplace = af.Run(sParms);
                            if (dSwitches.ContainsKey(sLongSwitch)) dSwitches[sLongSwitch] = sReplace;
                            else if (dSwitches.ContainsKey(sShortSwitch)) dSwitches[sShortSwitch] = sReplace;
                        } catch {
                            // Writes "ERR" to the same key that Value reads first, so the failed
                            // value is visible to callers. The constructor then stops before
                            // substitution.
                            if (dSwitches.ContainsKey(sLongSwitch)) dSwitches[sLongSwitch] = "ERR";
                            else if (dSwitches.ContainsKey(sShortSwitch)) dSwitches[sShortSwitch] = "ERR";
                            eError = flx_error_enum.fFunction_Call;
                            return bRet;
                        }
                    }
                }
            }
            bRet = true;
            return bRet;
        }

        /// <summary>
        /// Returns the characters of sSearch up to cEnd, without cEnd itself. iPosition is raised
        /// once for each character examined, including cEnd when it is found. With "abc'" and a
        /// quote as cEnd, it returns "abc" and adds 4.
        /// </summary>
        private string recurseString(string sSearch, char cEnd, ref int iPosition) {
            // Empty input consumes nothing and returns "", which happens when an earlier call has
            // already reached the end of the text.
            if (sSearch.Length == 0) return "";
            // The increment comes before the cEnd test, so the terminator itself is counted as
            // consumed.
            iPosition++;
            if (sSearch[0] == cEnd) return "";
            // The last character with no terminator is returned as text. This is how an argument
            // at the end of the list, such as "b", is taken whole.
            if (sSearch.Length == 1) return ("" + sSearch[0]);
            // Each character costs one level of recursion, so the depth grows with the length of
            // the argument.
            return (sSearch[0] + recurseString(sSearch.Substring(1), cEnd, ref iPosition));
        }
    }
}
