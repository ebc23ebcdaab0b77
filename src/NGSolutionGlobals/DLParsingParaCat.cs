/*
 * Holds a scanner's driver's licence parsing rules and their setting, with the buffer size and
 * default buffer. IsDefault is whatever DLParsingCodec.IsDefault decides for this object, and
 * IsSupported depends only on the constructor's parameter and the current global data.
 */
using System.Collections.Generic;
using NGDLParsingCodec;

namespace NGSolutionGlobals
{
    /// <summary>
    /// The driver's licence parsing rules of a scanner (buffer parameter 646), with the default they start from.
    /// </summary>
    public class DLParsingParaCat
    {
        private readonly Parameter _parameter;

        public DLParsingParaCat(Parameter parameter, DLParsingGlobalData globalData, int bufferSize)
        {
            _parameter = parameter;
            GlobalData = globalData;
            BufferSize = bufferSize;
        }

        /// <summary>
        /// Fixed by the constructor; only this class can change it.
        /// </summary>
        public int BufferSize { get; private set; }

        public string DefaultBuffer { get; set; } = "0x00 ";

        public bool IsDefault
        {
            get { return DLParsingCodec.IsDefault(this); }
        }

        public GlobalEnumerations.DataFormattingSettings DLSetting { get; set; }

        public DLParsingGlobalData GlobalData { get; set; }

        public bool IsSupported
        {
            // Becomes false once GlobalData is set to null, even when a parameter was given.
            get { return _parameter != null && GlobalData != null; }
        }

        public List<DLParsingRule> Rules { get; set; } = new List<DLParsingRule>();
    }
}
