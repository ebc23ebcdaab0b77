using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;

namespace NGSynapseCodec
{
    public class SynapseCodec
    {
        public SynapseCodec(string synapseMetaFile)
        {
            XmlDocument meta = new XmlDocument();
            if (File.Exists(synapseMetaFile))
            {
                meta.Load(synapseMetaFile);
            }
            MetaObject = meta;
        }

        public Dictionary<string, List<string>> DecodedBufferString(string buffer, string version)
        {
            throw new NotImplementedException();
        }

        public Dictionary<int, string> GetCableConfiguration(string synapseBuffer, string version)
        {
            throw new NotImplementedException();
        }

        public string GetSynapseBuffer(Dictionary<int, string> cableParameters, string version)
        {
            throw new NotImplementedException();
        }

        public object MetaObject { get; set; }
    }
}
