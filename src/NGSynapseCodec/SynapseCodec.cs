/*
 * Turns the Synapse cable buffer, a hex text, into cables with their parameter id/value pairs, and
 * back. Decode does the reading, and both public read methods reshape its result. GetSynapseBuffer
 * builds a buffer from a flat id-to-value map, grouping ids by the id ranges of the cables in the
 * meta file. HexBuffer does the byte-level reading and writing on both sides.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using NGMDFCodec;

namespace NGSynapseCodec
{
    /// <summary>
    /// Encodes and decodes the Synapse cable buffer (parameter 135).
    /// Layout: version (major, minor), then per cable a name of four bytes padded with 0x00, the length of
    /// its block and the block of entries (parameter id in two bytes, value length, value); a cable whose
    /// name starts with 0x00 ends the buffer. The meta file names the cable each parameter id belongs to.
    /// </summary>
    public class SynapseCodec
    {
        private const int NameLength = 4;
        private readonly XmlDocument _meta = new XmlDocument();

        public SynapseCodec(string synapseMetaFile)
        {
            // A missing meta file leaves the document empty, so GetSynapseBuffer then writes only
            // the version and the final 0.
            if (File.Exists(synapseMetaFile))
            {
                _meta.Load(synapseMetaFile);
            }
        }

        public object MetaObject
        {
            get { return _meta; }
        }

        public Dictionary<string, List<string>> DecodedBufferString(string buffer, string version)
        {
            Dictionary<string, List<string>> cables = new Dictionary<string, List<string>>();
            foreach (KeyValuePair<string, List<KeyValuePair<int, string>>> cable in Decode(buffer, version))
            {
                // Each entry becomes "id=value"; if a cable name occurs twice, the later cable
                // wins. Names keep their 0x00 padding.
                cables[cable.Key] = cable.Value.Select(p => p.Key + "=" + p.Value).ToList();
            }
            return cables;
        }

        public Dictionary<int, string> GetCableConfiguration(string synapseBuffer, string version)
        {
            Dictionary<int, string> parameters = new Dictionary<int, string>();
            // Flattens all cables; an id found in more than one cable keeps the last value.
            foreach (KeyValuePair<int, string> parameter in Decode(synapseBuffer, version).SelectMany(c => c.Value))
            {
                parameters[parameter.Key] = parameter.Value;
            }
            return parameters;
        }

        public string GetSynapseBuffer(Dictionary<int, string> cableParameters, string version)
        {
            HexBuffer buffer = new HexBuffer();
            // version must be text that Version can parse, such as "1.2", or the constructor
            // throws.
            Version bufferVersion = new Version(version);
            buffer.Add(bufferVersion.Major);
            buffer.Add(bufferVersion.Minor);
            foreach (XmlElement cable in _meta.SelectNodes("/synapse-meta/cable"))
            {
                int first = int.Parse(cable.GetAttribute("first"));
                int last = int.Parse(cable.GetAttribute("last"));
                HexBuffer block = new HexBuffer();
                // Parameters come in the dictionary's enumeration order. Ids outside every cable
                // range are left out, and an id inside two ranges is written twice.
                foreach (KeyValuePair<int, string> parameter in cableParameters.Where(p => p.Key >= first && p.Key <= last))
                {
                    block.AddWord(parameter.Key);
                    block.AddText(parameter.Value);
                }
                // Cables with no parameter are omitted entirely.
                if (block.Count > 0)
                {
                    // Names are padded with 0x00 or cut to four characters; for example, "AB"
                    // becomes "AB" plus two 0x00, and "CABLE" becomes "CABL".
                    buffer.AddBytes(Encoding.ASCII.GetBytes(cable.GetAttribute("name").PadRight(NameLength, '\0').Substring(0, NameLength)));
                    buffer.Add(block.Count);
                    buffer.AddBytes(block.ToArray());
                }
            }
            // A single 0 follows the last cable.
            buffer.Add(0);
            return buffer.ToString().Trim();
        }

        /// <summary>The cables of a buffer in their order, each with its entries (id 0 pads a block).</summary>
        private static List<KeyValuePair<string, List<KeyValuePair<int, string>>>> Decode(string synapseBuffer, string version)
        {
            List<KeyValuePair<string, List<KeyValuePair<int, string>>>> cables = new List<KeyValuePair<string, List<KeyValuePair<int, string>>>>();
            try
            {
                HexBuffer buffer = new HexBuffer(synapseBuffer);
                // An empty buffer gives no cables and skips the version check.
                if (buffer.AtEnd)
                {
                    return cables;
                }
                // Both versions must match exactly: a buffer with major 1 and minor 2 passes for
                // "1.2" but not for "1.2.0", because the parsed string then carries a build
                // number.
                if (new Version(buffer.Read(), buffer.Read()) != new Version(version))
                {
                    throw new InvalidDataException("Synapse buffer version not supported.");
                }
                while (!buffer.AtEnd)
                {
                    string cable = Encoding.ASCII.GetString(buffer.ReadBytes(NameLength));
                    HexBuffer block = new HexBuffer();
                    // Copying the block into its own buffer keeps its entries from being read past
                    // the block's declared length.
                    block.AddBytes(buffer.ReadBytes(buffer.Read()));
                    List<KeyValuePair<int, string>> entries = new List<KeyValuePair<int, string>>();
                    while (block.Remaining > 0)
                    {
                        int id = block.ReadWord();
                        string value = block.ReadText();
                        if (id != 0)
                        {
                            entries.Add(new KeyValuePair<int, string>(id, value));
                        }
                    }
                    cables.Add(new KeyValuePair<string, List<KeyValuePair<int, string>>>(cable, entries));
                }
                return cables;
            }
            catch (Exception)
            {
                // Every failure, the version check included, surfaces as
                // BufferDecodingFailedException, so callers catch a single type.
                throw new BufferDecodingFailedException();
            }
        }
    }
}
