using System;
using System.IO;
using System.Linq;
using NGMDFCodec;
using NGUDIParsingCodec;

namespace NGSolutionGlobals
{
    /// <summary>
    /// Keeps the MDF and UDI categories of a scanner and its FlexiScript buffer (parameter 834) in step.
    /// </summary>
    public class FlexiScriptManager
    {
        private const string BufferID = "834";

        public static FlexiScriptManager Instance { get; } = new FlexiScriptManager();

        /// <summary>True when the buffer holds more than the categories give back, i.e. rules they could not read.</summary>
        public bool IsFlexiScriptBufferChanged(Scanner scanner)
        {
            string encoded = MDFCodec.EmptyBuffer;
            if (scanner.UdiParameterCat != null && (scanner.MDFParameterCat == null || scanner.UdiParameterCat.IsRulesPresentInHexBuffer))
            {
                encoded = UDICodec.Encode(scanner.UdiParameterCat);
            }
            else if (scanner.MDFParameterCat != null)
            {
                encoded = MDFCodec.Encode(scanner.MDFParameterCat);
            }
            byte[] buffer = ReadBytes(scanner.RawParameterDictionary[BufferID].CurrentValue.Value);
            return buffer == null || !buffer.SequenceEqual(ReadBytes(encoded));
        }

        /// <summary>Reads the buffer into the MDF or UDI category it was made for; rules they cannot read stay in the buffer only.</summary>
        public void Process(Scanner scanner)
        {
            string buffer = scanner.RawParameterDictionary[BufferID].CurrentValue.Value;
            byte[] bytes = ReadBytes(buffer);
            bool isUdi = bytes != null && bytes.Length > 0 && bytes[0] == (byte)'U';
            bool rulesPresent = bytes == null || bytes.Length > 0;
            if (scanner.MDFParameterCat != null)
            {
                scanner.MDFParameterCat.IsRulesPresentInHexBuffer = rulesPresent && !isUdi;
                TryDecode(() => MDFCodec.Decode(buffer, scanner.MDFParameterCat), scanner.MDFParameterCat.IsRulesPresentInHexBuffer);
            }
            if (scanner.UdiParameterCat != null)
            {
                scanner.UdiParameterCat.IsRulesPresentInHexBuffer = rulesPresent && (isUdi || scanner.MDFParameterCat == null);
                TryDecode(() => UDICodec.Decode(buffer, scanner.UdiParameterCat), scanner.UdiParameterCat.IsRulesPresentInHexBuffer);
            }
        }

        public void RefreshMemory(ref MDFParaCat mdfParaCat)
        {
            mdfParaCat.MemoryUsed = ReadBytes(MDFCodec.Encode(mdfParaCat)).Length;
        }

        public void RefreshMemory(ref UDIParsingParaCat udiParaCat)
        {
            udiParaCat.MemoryUsed = ReadBytes(UDICodec.Encode(udiParaCat)).Length;
        }

        private static void TryDecode(Action decode, bool rulesPresent)
        {
            try
            {
                if (rulesPresent)
                {
                    decode();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>The bytes of a buffer without the 0x00 that pad its end; null when it is no buffer.</summary>
        private static byte[] ReadBytes(string buffer)
        {
            try
            {
                byte[] bytes = new HexBuffer(buffer).ToArray();
                int length = bytes.Length;
                while (length > 0 && bytes[length - 1] == 0)
                {
                    length--;
                }
                return bytes.Take(length).ToArray();
            }
            catch (InvalidDataException)
            {
                return null;
            }
        }
    }
}
