/*
 * Exposes program messages from LocalMsgText as read-only properties. Several are format strings
 * that Main fills with String.Format: StartOfProgram and EndOfProgram take the assembly name and
 * version, ListParameter takes a parameter and its value, and CreatingOutputFile takes the output
 * path and the config value.
 */
using VELLERO.CommunicationGrid.flx.Data;

namespace VELLERO.CommunicationGrid.flx.Logic
{
    /// <summary>
    /// Load the program text data
    /// </summary>
    internal class Message
    {
        public string StartOfProgram
        {
            get { return LocalMsgText.inf_flx_start_of_program; }
        }

        public string EndOfProgram
        {
            get { return LocalMsgText.inf_flx_end_of_program; }
        }

        public string CreatingOutputFile
        {
            get { return LocalMsgText.inf_flx_creating_output; }
        }

        public string ListParameter
        {
            get { return LocalMsgText.inf_flx_list_parameter; }
        }

        public string ReadGrid
        {
            get { return LocalMsgText.inf_flx_grid_read; }
        }

        public string WriteGrid
        {
            get { return LocalMsgText.inf_flx_grid_write; }
        }

        public string FileCreationError
        {
            get { return LocalMsgText.err_flx_file_creation_error; }
        }
    }
}
