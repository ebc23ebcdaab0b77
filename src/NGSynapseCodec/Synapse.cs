using System;

namespace NGSynapseCodec
{
    public class Synapse
    {
    }
}
