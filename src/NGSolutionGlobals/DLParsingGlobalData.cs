/*
 * Two flags: whether date formats are supported and whether gender options are supported.
 */
namespace NGSolutionGlobals
{
    public class DLParsingGlobalData
    {
        public bool SupportDateFormats { get; set; }

        public bool SupportGenderOptions { get; set; }
    }
}
