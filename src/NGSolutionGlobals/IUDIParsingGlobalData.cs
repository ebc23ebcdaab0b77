/*
 * Read-only view of shared UDI parsing data: standards, version, common formats and two support
 * flags.
 */
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    public interface IUDIParsingGlobalData
    {
        List<UDIStandard> UDIStandards { get; }

        UDIVersionInfo UDIVersionInfo { get; }

        UDICommonFormats CommonFormats { get; }

        bool IsDateFormattingSupported { get; }

        bool IsGRAIFormattingSupported { get; }
    }
}
