/*
 * Holds the UDI, FlexiScript and BuildBlocks version texts of one definition set.
 */
namespace NGSolutionGlobals
{
    public class UDIVersionInfo
    {
        public string Version { get; set; }

        public string FlexiScriptVersion { get; set; }

        public string BuildBlocksVersion { get; set; }
    }
}
