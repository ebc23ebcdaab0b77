/*
 * Declares a class with no fields, properties or methods.
 */
using System;

namespace NGSolutionGlobals
{
    public class NGOptions
    {
    }
}
