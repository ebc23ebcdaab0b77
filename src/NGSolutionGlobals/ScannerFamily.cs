/*
 * Groups plug-ins under a family name. Equality, hashing and ordering all use Name alone, so two
 * families with one name but different plug-in lists compare equal.
 */
using System;
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    /// <summary>
    /// A scanner family with its plug-ins; families are the same, and sort, by name.
    /// </summary>
    public class ScannerFamily : IComparable<ScannerFamily>
    {
        public ScannerFamily(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public List<ScannerPlugIn> ScannerPlugInList { get; set; } = new List<ScannerPlugIn>();

        public int CompareTo(ScannerFamily other)
        {
            // string.Compare is culture-sensitive and puts a null name first; a null other throws.
            return string.Compare(Name, other.Name);
        }

        public override bool Equals(object obj)
        {
            ScannerFamily other = obj as ScannerFamily;
            return other != null && other.Name == Name;
        }

        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }
    }
}
