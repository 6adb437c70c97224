using System;
using System.Text;

namespace Utility
{
    /// <summary>
    /// Static class for converting values to and from their equivalent hexidecimal 
    /// (base16) string representations.
    /// </summary>
    public static class HexEncoding
    {
        /// <summary>
        /// Converts byte value to a base16 string.
        /// </summary>
        public static string ByteToHex(byte b)
        {
            char highNibble = (char)(b / 16);
            // e.g. 0xAB gives 'A' (10 + 55) then 'B'.
            char lowNibble = (char)(b & 0xf);

            // 48 maps 0-9 to '0'-'9' and 55 maps 10-15 to 'A'-'F', so output is always uppercase.
            if (highNibble < 10)
                highNibble += (char)48;
            else
                highNibble += (char)55;

            if (lowNibble < 10)
                lowNibble += (char)48;
            else
                lowNibble += (char)55;

            return highNibble.ToString() + lowNibble.ToString();
        }

        /// <summary>
        /// Converts string to a hexidecimal byte encoding in base16 text format.
        /// </summary>
        public static string HexEncode(string binData)
        {
            return HexEncode(binData, null);
        }
        /// <summary>
        /// Converts string to a hexidecimal byte encoding in base16 text format, 
        /// with each byte being separated by the specified string.
        /// </summary>
        public static string HexEncode(string binData, string byteSeparator)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(binData);
            return HexEncode(bytes, 0, bytes.Length, byteSeparator);
        }
        /// <summary>
        /// Converts byte array to a hexidecimal byte encoding in base16 text format.
        /// </summary>
        public static string HexEncode(byte[] bytes)
        {
            return HexEncode(bytes, null);
        }
        /// <summary>
        /// Converts byte array to a hexidecimal byte encoding in base16 text format, 
        /// with each byte being separated by the specified string.
        /// </summary>
        public static string HexEncode(byte[] bytes, string byteSeparator)
        {
            return HexEncode(bytes, 0, bytes.Length, byteSeparator);
        }
        /// <summary>
        /// Converts a portion of the provided byte array to a hexidecimal byte encoding in base16 
        /// text format.
        /// </summary>
        public static string HexEncode(byte[] bytes, int start, int length)
        {
            return HexEncode(bytes, start, length, null);
        }
        /// <summary>
        /// Converts a portion of the provided byte array to a hexidecimal byte encoding in base16 
        /// text format, with each byte being separated by the specified string.
        /// </summary>
        public static string HexEncode(byte[] bytes, int start, int length, string byteSeparator)
        {
            // Capacity holds two digits per byte; separators grow the builder past this.
            StringBuilder sb = new StringBuilder(length * 2);
            for (int i = start; i < (start + length); i++)
            {
                // The separator goes before every byte except the first, e.g. {1, 255} with ":"
                // gives "01:FF".
                if ((i != start) & !string.IsNullOrEmpty(byteSeparator))
                    sb.Append(byteSeparator);
                sb.Append(ByteToHex(bytes[i]));
            }
            return sb.ToString(); ;
        }
        /// <summary>
        /// Determines whether the specified character is valid for a hexidecimal specifier, 
        /// base16 digit.
        /// </summary>
        public static bool IsHexChar(char c)
        {
            return ((c >= '0') & (c <= '9')) | ((c >= 'a') & (c <= 'f')) | ((c >= 'A') & (c <= 'F'));
        }

        /// <summary>
        /// Gets the base10 value of the specified hexidecimal specifier, base16 digit.
        /// </summary>
        public static byte GetValueOfHexDigit(char c)
        {
            if ((c >= '0') & (c <= '9'))
                return (byte)(c - '0');
            else if ((c >= 'a') & (c <= 'f'))
                return  (byte)(10 + c - 'a');
            else if ((c >= 'A') & (c <= 'F'))
                return  (byte)(10 + c - 'A');
            else
                throw new ArgumentException("The specified character is not a valid hexidecimal digit.");
        }

        /// <summary>
        /// Converts hexidecimal (base16) string to the text its bytes encode.
        /// </summary>
        public static string HexDecodeToStr(string hex)
        {
            byte[] bytes = HexDecode(hex, 0, hex.Length);
            return Encoding.UTF8.GetString(bytes);
        }
        /// <summary>
        /// Converts hexidecimal (base16) string to an array of bytes.
        /// </summary>
        public static byte[] HexDecode(string hex)
        {
            return HexDecode(hex, 0, hex.Length);
        }
        /// <summary>
        /// Converts a portion of the specified hexidecimal (base16) string to an array of bytes.
        /// </summary>
        public static byte[] HexDecode(string hex, int start, int length)
        {
            // Allocated for the worst case of no skipped characters; shrunk below once the real
            // digit count is known.
            byte[] arr = new byte[length / 2];
            int hexDigits = 0;

            int sEnd = start + length;
            byte currByte = 0;
            for (int i = start; i < sEnd; i++)
            {
                char d = hex[i];
                // Commas and whitespace are skipped anywhere, so "0A, 1b" and "0a1B" decode to the
                // same two bytes.
                if ((d == (char)44) || (char.IsWhiteSpace(d)))
                    continue;
                hexDigits++;
                try
                {
                    // An odd count marks the high digit of a byte; the even count completes it and
                    // stores it at index count / 2 - 1.
                    if ((hexDigits & 1) != 0)
                        currByte = (byte)(16 * GetValueOfHexDigit(d));
                    else
                        arr[(hexDigits / 2) - 1] = (byte)(currByte + GetValueOfHexDigit(d));
                }
                catch (Exception x)
                {
                    // Wraps the ArgumentException from a bad digit, giving the character and its
                    // position in the source string.
                    throw new DecodingException(
                        string.Format("Invalid character for hexidecimal encoding {0} at position {1}.", d, i), x);
                }
            }
            // A dangling high digit is rejected rather than dropped.
            if ((hexDigits & 1) != 0)
                throw new DecodingException("Invalid number of characters for hexidecimal encoding. Each byte requires two hexidecimal digits.");
            if (arr.Length != (hexDigits / 2))
                Array.Resize<byte>(ref arr, hexDigits / 2);
            return arr;
        }

        /// <summary>
        /// Converts the specified hexidecimal (base16) string to its numeric (base10) equivalent.
        /// </summary>
        /// <param name="sHex">The hexidecimal (base16) string to convert.</param>
        public static int HexToInt(string sHex)
        {
            return Convert.ToInt32(sHex, 16);
        }

        /// <summary>
        /// Converts the specified numeric (base10) value to its hexidecimal (base16) string equivalent.
        /// </summary>
        /// <param name="nVal">The numeric (base10) value to convert to a hexidecimal string.</param>
        public static string IntToHex(int nVal)
        {
            return IntToHex(nVal, 0);
        }
        /// <summary>
        /// Converts the specified numeric (base10) value to its hexidecimal (base16) string equivalent.
        /// </summary>
        /// <param name="nVal">The numeric (base10) value to convert to a hexidecimal string.</param>
        /// <param name="totalNumDigits">The total number of digits in the resulting hex string. If 
        /// the the actual length of the hex string is longer than totalNumDigits, no characters are 
        /// removed. If the actual string is shorter, it is padded on the left with '0' characters so 
        /// that it is totalNumDigits in length.</param>
        public static string IntToHex(int nVal, int totalNumDigits)
        {
            // "X" gives uppercase digits; a negative value gives its two's-complement form, e.g.
            // -1 gives "FFFFFFFF".
            return nVal.ToString("X").PadLeft(totalNumDigits, '0');
        }
    }
}
