using System.Text;

namespace Utility
{
    internal static class ByteArrayExtensions
    {
        /// <summary>
        /// Encodes a byte array into a string using the System.Text.Encoding.Default encoding.
        /// </summary>
        public static string GetString(this byte[] b)
        {
            return b.GetString(null);
        }

        /// <summary>
        /// Encodes a byte array into a string using the given encoding, or the System.Text.Encoding.Default encoding if none is provided.
        /// </summary>
        public static string GetString(this byte[] b, System.Text.Encoding enc)
        {
            // Null selects the system ANSI code page, as in StreamExtensions.Read.
            enc = enc ?? System.Text.Encoding.Default;
            return enc.GetString(b);
        }
    }
}
