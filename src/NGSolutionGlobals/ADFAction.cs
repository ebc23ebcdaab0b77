using System.Collections.Generic;

namespace NGSolutionGlobals
{
    public class ADFAction
    {
        public int ADFValue { get; set; }

        /// <summary>
        /// The keys a send-key action can send, by their code; empty for other actions
        /// </summary>
        public Dictionary<int, ADFKeyCode> KeyCodeList { get; set; } = new Dictionary<int, ADFKeyCode>();

        internal ADFKeyCode CurrentValue { get; private set; }

        /// <summary>
        /// Bytes the action takes in an ADF buffer: its value, and the code of the key it sends
        /// </summary>
        internal int Size
        {
            get { return KeyCodeList.Count > 0 ? 2 : 1; }
        }

        public ADFAction Clone()
        {
            return (ADFAction)MemberwiseClone();
        }

        public void SetCurrentValue(ADFKeyCode value)
        {
            CurrentValue = value;
        }
    }
}
