using System.Text;

namespace Utility
{
    internal static class ByteArrayExtensions
    {
        /// <summary>
        /// Returns a string from the byte array using the Encoding.Default parser.
        /// </summary>
        public static string GetString(this byte[] b)
        {
            return GetString(b, null);
        }

        // decodes a byte array using the provided Encoding parser
        public static string GetString(this byte[] b, Encoding enc)
        {
            // Null selects the system ANSI code page.
            enc = enc ?? Encoding.Default;
            return enc.GetString(b);
        }
    }
}
