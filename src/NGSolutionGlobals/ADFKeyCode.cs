namespace NGSolutionGlobals
{
    /// <summary>
    /// The type is KeyCodeASCII / 1000 and the code is KeyCodeASCII % 1000, so 7013 gives 7 and 13.
    /// </summary>
    public class ADFKeyCode
    {
        /// <summary>
        /// The key's type times 1000 plus its code, as the prefix/suffix parameters hold it (7013 = Enter)
        /// </summary>
        public int KeyCodeASCII { get; set; }
    }
}
