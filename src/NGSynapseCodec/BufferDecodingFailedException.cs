/*
 * Signals a Synapse buffer that could not be decoded; it carries no message.
 */
using System;

namespace NGSynapseCodec
{
    public class BufferDecodingFailedException : Exception
    {
    }
}
