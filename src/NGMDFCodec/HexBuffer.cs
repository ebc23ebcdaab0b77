/*
 * Holds buffer bytes in a list with a read position. The string constructor parses space-separated
 * "0xNN" tokens, the Add methods append, and the Read methods consume from the position and throw
 * at the end. Words are two bytes, high byte first. Text is UTF-8 behind a one-byte length.
 * ToString writes the bytes back in lowercase.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace NGMDFCodec
{
    /// <summary>
    /// The bytes of a parameter buffer, read and written in the text form the parameters hold ("0x01 0x2a ").
    /// </summary>
    internal class HexBuffer
    {
        private readonly List<byte> _bytes = new List<byte>();
        private int _position;

        public HexBuffer()
        {
        }

        public HexBuffer(string hex)
        {
            foreach (string token in (hex ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // Each token must be exactly "0x" plus two digits, e.g. "0x2A"; "0x2" or "2A"
                // throws.
                if (!token.StartsWith("0x", StringComparison.OrdinalIgnoreCase) || token.Length != 4)
                {
                    throw new InvalidDataException("Not a hex byte: " + token);
                }
                _bytes.Add(byte.Parse(token.Substring(2), NumberStyles.HexNumber));
            }
        }

        public int Count
        {
            get { return _bytes.Count; }
        }

        public int Remaining
        {
            get { return _bytes.Count - _position; }
        }

        /// <summary>True at the end of the bytes or at the 0x00 that ends them.</summary>
        public bool AtEnd
        {
            // Only looks; it does not move the read position.
            get { return Remaining <= 0 || _bytes[_position] == 0; }
        }

        public void Add(int value)
        {
            // The checked cast throws OverflowException outside 0–255, e.g. for 300 or −1.
            _bytes.Add(checked((byte)value));
        }

        public void AddWord(int value)
        {
            // For example, 0x1234 adds 0x12 then 0x34; values above 0xFFFF overflow on the high
            // byte.
            Add(value >> 8);
            Add(value & 0xff);
        }

        public void AddText(string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text ?? "");
            // The length takes one byte, so text over 255 UTF-8 bytes throws; null is written as
            // length 0.
            Add(bytes.Length);
            _bytes.AddRange(bytes);
        }

        public void AddBytes(byte[] bytes)
        {
            _bytes.AddRange(bytes);
        }

        public byte Read()
        {
            if (_position >= _bytes.Count)
            {
                throw new InvalidDataException("The buffer ends too early.");
            }
            return _bytes[_position++];
        }

        public int ReadWord()
        {
            // The operands are evaluated left to right, so the first byte read becomes the high
            // byte.
            return (Read() << 8) | Read();
        }

        public string ReadText()
        {
            return Encoding.UTF8.GetString(ReadBytes(Read()));
        }

        public byte[] ReadBytes(int count)
        {
            byte[] bytes = new byte[count];
            for (int i = 0; i < count; i++)
            {
                bytes[i] = Read();
            }
            return bytes;
        }

        public byte[] ToArray()
        {
            return _bytes.ToArray();
        }

        public override string ToString()
        {
            return string.Concat(_bytes.Select(b => "0x" + b.ToString("x2") + " "));
        }
    }
}
