/*
 * Thrown when reading a rule library fails; it carries no message.
 */
using System;

namespace NGADFMachine
{
    public class ADFRuleLibraryLoadingFailedException : Exception
    {
    }
}
