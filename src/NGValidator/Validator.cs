/*
 * Appends a SHA-256 hex digest of a file's own bytes to its end inside a comment marker, and later
 * verifies the file by re-hashing everything before the last marker and comparing. Both public
 * methods turn any exception into false, so a caller cannot tell an unreadable file from one whose
 * digest does not match.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace NGValidator
{
    /// <summary>
    /// Signs a saved file with the hash of its own content, appended as a closing comment
    /// (valid after the root element of an XML file), and checks that a file still matches it.
    /// </summary>
    public static class Validator
    {
        private const string HashStart = "\r\n<!--";
        private const string HashEnd = "-->";

        public static bool AddSelfHash(string filePath)
        {
            try
            {
                byte[] content = File.ReadAllBytes(filePath);
                // The digest covers exactly the bytes read before this append, which is the span
                // CheckValidity re-hashes.
                File.AppendAllText(filePath, HashStart + GetHash(content, content.Length) + HashEnd, Encoding.ASCII);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool CheckValidity(string filePath)
        {
            try
            {
                byte[] content = File.ReadAllBytes(filePath);
                string text = Encoding.ASCII.GetString(content);
                // ASCII decoding yields one char per byte, so this index is also a byte offset
                // into content. Searching for the last marker ignores any earlier marker inside
                // the signed content.
                int start = text.LastIndexOf(HashStart, StringComparison.Ordinal);
                if (start < 0 || !text.EndsWith(HashEnd, StringComparison.Ordinal))
                {
                    return false;
                }
                // The marker is 6 chars and the closing tag is 3, so a 64-char digest gives
                // text.Length - start - 9 = 64.
                string hash = text.Substring(start + HashStart.Length, text.Length - start - HashStart.Length - HashEnd.Length);
                return hash == GetHash(content, start);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static string GetHash(byte[] content, int length)
        {
            using (SHA256 sha = SHA256.Create())
            {
                // Each of the 32 digest bytes becomes two lowercase hex chars, giving 64 chars.
                return string.Concat(sha.ComputeHash(content, 0, length).Select(b => b.ToString("x2")));
            }
        }
    }
}
